/*
 * Wraps a GroupData record as a COM-visible group. Membership is stored as a list of employee
 * AutoIDs. Members turns those IDs into Employee objects by looking them up in
 * VMTools.Default.AllEmployees and caches the result. AddMember and RemoveMember send the full new
 * member list through GroupSetEmployeesCommandUI, then update the local ID list and clear that
 * cache so the next Members read rebuilds it. Post chooses the create or edit command from _state,
 * as Employee does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using XTViewModel;
using XTViewModel.VMCommand;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4B4DB46E-5BFF-4F78-8221-84B43235D9CD")]
    [ComVisible(true)]
    public class Group : BaseObject, Interfaces.IGroup
    {
        #region " -- Feldvariablen --"

        /// <summary>
        /// Never null after construction.
        /// </summary>
        GroupData _data = null;
        /// <summary>
        /// Cache behind Members. Null means "rebuild on next read".
        /// </summary>
        EmployeeList _employeeList = null;
        #endregion

        #region " -- Konstructoren --"
        /// <summary>
        /// The cast picks the UIGroup overload. Both internal constructors take a nullable
        /// reference with a default, so a bare null would be ambiguous. The chain ends in a blank
        /// record, and only after that is _state set to Create.
        /// </summary>
        public Group()
            : this((XTViewModel.UIGroup)null)
        {
            _state = ObjectState.Create;
        }
          
        internal Group(DalteRen.DataContracts.GroupData data=null)
        {
            // A null argument gets a blank group with AutoID -1, which Groups.AddGroup reads as
            // "not yet created", and no members yet.
            _data = data ?? new GroupData() { AutoID = -1, EmployeeIDs = new List<int>() };
        }

        /// <summary>
        /// Unwraps UIGroup.Group. A null UIGroup falls through to the blank-group branch.
        /// </summary>
        internal Group(  XTViewModel.UIGroup data = null)
            : this(data != null ? data.Group : null)
        {
        }
        #endregion

        #region " -- Properties --"
        internal GroupData GroupData
        {
            get { return _data; }
        }

        /// <summary>
        /// IDs with no matching entry in AllEmployees are skipped without error. For example,
        /// EmployeeIDs [3, 7] with only 3 known gives a one-member list.
        /// </summary>
        public EmployeeList Members
        {
            get
            {
                if (_employeeList == null)
                {
                    List<XTViewModel.UIEmployee> employees = new List<XTViewModel.UIEmployee>();
                    foreach (int id in _data.EmployeeIDs)
                    {
                        UIEmployee emp = VMTools.Default.AllEmployees.FirstOrDefault(e => { return (e.Employee.AutoID == id); });
                        if (emp != null)
                            employees.Add(emp);
                    }
                    _employeeList = new EmployeeList(employees);
                }
                return _employeeList;
            }
        }

        public string Name
        {
            get { return _data.Name; }
            set { CheckSetter(() => { _data.Name = value; }); }
        }

        public string Description
        {
            get { return _data.Description; }
            set { CheckSetter(() => { _data.Description = value; }); }
        }

        public string Remark
        {
            get { return _data.Memo; }
            set { CheckSetter(() => { _data.Memo = value; }); }
        }

        #endregion

        #region " -- Funktionen --"
        /// <summary>
        /// Does nothing for an employee already in EmployeeIDs, apart from clearing the cache.
        /// Otherwise it rebuilds EmployeeData for the current members, dropping IDs unknown to
        /// AllEmployees, appends the new one, and sends the whole list. The local ID list is
        /// replaced only after the command returns, so a throwing command leaves it unchanged.
        /// </summary>
        public ErrInfo AddMember(Classes.Employee employee)
        {
            CheckBrowse();
            try
            {
                if (!_data.EmployeeIDs.Contains(employee.AutoID))
                {
                    List<EmployeeData> employees = new List<EmployeeData>();
                    foreach (int id in _data.EmployeeIDs)
                    {
                        UIEmployee emp = VMTools.Default.AllEmployees.FirstOrDefault( e =>  { return (e.Employee.AutoID == id); });
                        if (emp != null)
                            employees.Add(emp.Employee);
                    }
                    employees.Add(employee.UIEmployee.Employee);
                    XTViewModel.UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(_data, employees));
                    // Copies the IDs into a new list and assigns that list, rather than adding to
                    // the existing collection.
                    List<int> intIDs = _data.EmployeeIDs.ToList();
                    intIDs.Add(employee.AutoID);
                    _data.EmployeeIDs = intIDs;
                }
                _employeeList = null;
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }
        /// <summary>
        /// Sends GroupDeleteCommandUI for this record. It does not remove the group from any Groups
        /// collection. Groups.DeleteGroup does that.
        /// </summary>
        public ErrInfo Delete()
        {
            CheckBrowse();
            try
            {
                XTViewModel.UIApplication.ExecuteCommand(new GroupDeleteCommandUI(_data));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }
        /// <summary>
        /// Always sends the member list without this employee, even when the employee was not a
        /// member. The local ID list is trimmed only if it contained the ID, and List.Remove drops
        /// only the first occurrence.
        /// </summary>
        public ErrInfo RemoveMember(Classes.Employee employee)
        {
            CheckBrowse();
            try
            {
                List<EmployeeData> employees = new List<EmployeeData>();
                foreach (int id in _data.EmployeeIDs)
                {
                    if (id != employee.AutoID)
                    {
                        UIEmployee emp = VMTools.Default.AllEmployees.FirstOrDefault(e => { return (e.Employee.AutoID == id); });
                        if (emp != null)
                            employees.Add(emp.Employee);
                    }
                }
                XTViewModel.UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(_data, employees));
                if (_data.EmployeeIDs.Contains(employee.AutoID))
                {
                    List<int> intIDs = _data.EmployeeIDs.ToList();
                    intIDs.Remove(employee.AutoID);
                    _data.EmployeeIDs = intIDs;
                }
                _employeeList = null;
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }
        #endregion

        #region " -- Overrides --"
        /// <summary>
        /// This check reads HasAddAccess on the staff columns. Employee.Edit reads HasEditAccess
        /// instead.
        /// </summary>
        public override ErrInfo Edit()
        {
            if (!XTViewModel.VMTools.Default.Columns.StaffColumns.HasAddAccess)
                return new ErrInfo(42, CommonStrings.Strings.Error_Access);

            return base.Edit();
        }
        /// <summary>
        /// Create state sends GroupCreateCommandUI and Edit state sends GroupEditCommandUI. Any
        /// exception returns error 42 and skips base.Post.
        /// </summary>
        public override ErrInfo Post()
        {
            try
            {
                if(_state == ObjectState.Create)
                    XTViewModel.UIApplication.ExecuteCommand(new GroupCreateCommandUI(_data));
                if(_state == ObjectState.Edit)
                    XTViewModel.UIApplication.ExecuteCommand(new GroupEditCommandUI(_data));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }

            return base.Post();
        }
        #endregion
    }
}
