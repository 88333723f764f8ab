/*
 * Applies an edited employee record, its group memberships and, when given, its wage list to the
 * database as an undoable command, and reverses the same changes on Undo. The constructor takes a
 * snapshot of the stored employee and, when wages are passed, of its stored wages. Execute and
 * Undo each run one ReadCommitted transaction. In it they sync group membership from the
 * difference of the two GroupIDs sets, write the employee, rewrite the wages, save and commit.
 * Both check staff edit access first and log any failure before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Security;
using CommonStrings;
using XTCore.Employees;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTModel;

namespace XTCore.Commands
{
    public class EmployeeEditCommand : ICommand
    {

        #region Variables
        /// <summary>
        /// Snapshot of the stored employee taken at construction; Undo writes it back, and its
        /// GroupIDs form one side of the membership difference.
        /// </summary>
        private Employee _originalEmployee;
        private EmployeeData _employee; // either the new or the updated employee
        private XTApplication _app;
        private WageList _wages;        // new or updated wages
        private WageList _originalWages;    // original wages that are restored on undo
        #endregion Variables


        /// <summary>
        /// Factory with the same arguments as the constructor; passing null wages leaves wages
        /// untouched in both Execute and Undo.
        /// </summary>
        public static EmployeeEditCommand Create(XTApplication app, EmployeeData changedEmployee, ICollection<WageData> wages)
        {
            return new EmployeeEditCommand(app, changedEmployee, wages);
        }


        #region Constructor
        public EmployeeEditCommand(XTApplication app, EmployeeData changedEmployee, ICollection<WageData> wages)
        {
            // Read before anything is written, so this is the state Undo restores; it is loaded by
            // AutoID, so the edited data must carry the existing employee's ID.
            _originalEmployee = Employee.GetEmployee(changedEmployee.AutoID);
            _employee = changedEmployee;
            _app = app;

            // Both wage lists stay null together when wages is null, which is what the wage blocks
            // in Execute and Undo test.
            if (wages != null)
            {
                _wages = new WageList(wages);
                _originalWages = new WageList(_originalEmployee.GetWages());
            }
        }
        #endregion Constructor


        #region ICommand Members
        public void Execute()
        {
            // Captured before the access checks and the write so the success log can pair the
            // lists from before and after the edit.
            string oldValues = InterfaceTools.LogThis(_originalEmployee.GetEmployeeLists(), typeof(EmployeeLists));

            if (!_app.Access.StaffColumns.HasEditAccess)
                throw new SecurityException(Strings.Error_Access);

            // Changing the Archive flag needs delete access on top of edit access.
            if (_originalEmployee.Archive != _employee.Archive && !_app.Access.StaffColumns.HasDeleteAccess)
                throw new SecurityException(Strings.Error_Access);

            // The edited data is copied into a fresh Employee so it can be validated through its
            // data annotations and written; the final true makes Validator check every property,
            // not only required ones.
            var employee = new Employee();
            employee.AssignBaseValues(_employee);

            ICollection<ValidationResult> results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(employee, new ValidationContext(employee), results, true))
                throw new ValidationException(InterfaceTools.GetValidationText(results, typeof(EmployeeData)));

            Entities context = XTDatabase.XTDatabase.GetContext();
            try
            {
                // Group changes, the employee row and the wages commit or roll back together;
                // leaving the using block without Commit discards them.
                using (var tr = context.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // Add added groupIDs
                    IEnumerable<int> addedGroupIDs = _employee.GroupIDs.Except(_originalEmployee.GroupIDs);
                    // Set differences of the group IDs: with original {1,2} and edited {2,3},
                    // added is {3} and deleted is {1}; groups in both sets are left alone.
                    IEnumerable<int> deletedGroupIDs = _originalEmployee.GroupIDs.Except(_employee.GroupIDs);

                    foreach (int assigned in addedGroupIDs)
                    {
                        var group = Group.GetGroup(assigned);
                        // Skips groups that already list the employee; otherwise the full member
                        // list plus this ID is handed to SetEmployees, which takes the whole list
                        // rather than a single addition.
                        if (!group.Employees.Any(em => em.AutoID == _employee.AutoID))
                        {
                            var employeeIDs = new List<int>(group.Employees.Select(em => em.AutoID));
                            employeeIDs.Add(_employee.AutoID);
                            group.SetEmployees(context, employeeIDs, _app, SharedConst.ACTION_GROUPSETEMPLOYEES);
                        }
                    }

                    foreach (int deleted in deletedGroupIDs)
                    {
                        var group = Group.GetGroup(deleted);
                        // Only groups that still contain the employee are rewritten, with the ID
                        // removed from their member list.
                        if (group.Employees.Any(em => em.AutoID == _employee.AutoID))
                        {
                            var employeeIDs = new List<int>(group.Employees.Select(em => em.AutoID));
                            employeeIDs.Remove(_employee.AutoID);
                            group.SetEmployees(context, employeeIDs, _app, SharedConst.ACTION_GROUPREMOVEEMPLOYEES);
                        }
                    }

                    // employee update
                    employee.UpdateInDB(context);


                    if (_wages != null)
                    {
                        // The SAETZE collection is loaded explicitly so the removal below sees
                        // every stored wage; only wages without SOURCEID are removed, so wages
                        // with a source value stay and the edited list is added next to them.
                        var dbEmployee = employee.GetDBObj(context);
                        context.Entry(dbEmployee).Collection(d => d.SAETZE).Load();
                        // delete all local wages
                        foreach (SAETZE w in dbEmployee.SAETZE.Where(wa => !wa.SOURCEID.HasValue).ToList())
                            context.SAETZE.Remove(w);
  
                        // save wages
                        foreach (WageData wage in _wages)
                        {
                            var wa = new PackageWage(wage);
                            wa.InsertIntoDB(context, -1, _employee.AutoID, (int)DalteRen.Enums.TableID.EMPLOYEE, -1);
                        }
                    }

                    // Nothing is persisted until SaveChanges, and Commit must follow it for the
                    // transaction to keep the changes.
                    context.SaveChanges();
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                // Logged under the original ID with empty before and after values, then rethrown
                // unchanged so the caller still sees the failure.
                _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, "Exception changing employee: " + ex.ToString(), Constants.DATATYPE_EMPLOYEE, _originalEmployee.AutoID, "", "");
                throw;
            }

            // The success log is written only after commit and compares the lists captured at the
            // start with those of the written employee.
            string log = InterfaceTools.LogThis(employee.GetEmployeeLists(), typeof(EmployeeLists));
            _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, "Edited Employee. Original: " + InterfaceTools.LogThis(_originalEmployee) + "Changed: " + InterfaceTools.LogThis(_employee), Constants.DATATYPE_EMPLOYEE, _employee.AutoID, oldValues, log);
        }


        /// <summary>
        /// Reverses Execute from the snapshot taken at construction rather than from the current
        /// database state, so changes made to the employee after Execute are overwritten.
        /// </summary>
        public void Undo()
        {
            if (!_app.Access.StaffColumns.HasEditAccess)
                throw new SecurityException(Strings.Error_Access);

            // The current stored lists are read only to fill the old values of the log entry.
            var oldEmployee = Employee.GetEmployee(_employee.AutoID);
            string oldValues = InterfaceTools.LogThis(oldEmployee.GetEmployeeLists(), typeof(EmployeeLists));

            string text = string.Format("Undo changing Employee \r\nOld(Restored): {0}\r\n New(obsolete): {1}", InterfaceTools.LogThis(_originalEmployee), InterfaceTools.LogThis(_employee));
            string newValues = InterfaceTools.LogThis(_originalEmployee.GetEmployeeLists(), typeof(EmployeeLists));
            // This entry is written before the transaction runs, so it is recorded even if the
            // restore below fails; a failure then adds its own entry.
            _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, text, Constants.DATATYPE_EMPLOYEE, _originalEmployee.AutoID, oldValues, newValues);


            Entities context = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (var tr = context.Database.BeginTransaction(IsolationLevel.ReadCommitted))

                {
                    // Add added groupIDs
                    IEnumerable<int> addedGroupIDs = _employee.GroupIDs.Except(_originalEmployee.GroupIDs);
                    IEnumerable<int> deletedGroupIDs = _originalEmployee.GroupIDs.Except(_employee.GroupIDs);

                    // Groups the edit removed get the employee back, and groups it added lose the
                    // employee again, mirroring the two loops in Execute.
                    foreach (int deleted in deletedGroupIDs)
                    {
                        var group = Group.GetGroup(deleted);
                        if (!group.Employees.Any(em => em.AutoID == _employee.AutoID))
                        {
                            var employeeIDs = new List<int>(group.Employees.Select(em => em.AutoID));
                            employeeIDs.Add(_employee.AutoID);
                            group.SetEmployees(context, employeeIDs, _app, SharedConst.ACTION_GROUPREMOVEEMPLOYEES);
                        }
                    }

                    foreach (int assigned in addedGroupIDs)
                    {
                        var group = Group.GetGroup(assigned);
                        if (group.Employees.Any(em => em.AutoID == _employee.AutoID))
                        {
                            var employeeIDs = new List<int>(group.Employees.Select(em => em.AutoID));
                            employeeIDs.Remove(_employee.AutoID);
                            group.SetEmployees(context, employeeIDs, _app, SharedConst.ACTION_GROUPSETEMPLOYEES);
                        }
                    }

                    // Writes the snapshot back over the edited values.
                    _originalEmployee.UpdateInDB(context);

                    if (_wages != null)
                    {
                        // Unlike Execute, every loaded wage is removed here, including those with
                        // a SOURCEID, before the wages captured at construction are reinserted.
                        var dbEmployee = _originalEmployee.GetDBObj(context);
                        context.Entry(dbEmployee).Collection(d => d.SAETZE).Load();
                        // delete all wages
                        foreach (SAETZE w in dbEmployee.SAETZE.ToList())
                            context.SAETZE.Remove(w);

                        // save wages
                        foreach (WageData wage in _originalWages)
                        {
                            var wa = new PackageWage(wage);
                            wa.InsertIntoDB(context, -1, _originalEmployee.AutoID, (int)DalteRen.Enums.TableID.EMPLOYEE, -1);
                        }
                    }

                    context.SaveChanges();
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, "Exception unchanging employee: " + ex.ToString(), Constants.DATATYPE_EMPLOYEE, _originalEmployee.AutoID, "", "");
                throw;
            }

        }


        /// <summary>
        /// Display title for this command, read from the shared string resources.
        /// </summary>
        public string Header
        {
            get { return Strings.Header_EmployeeEdit; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EDITEMPLOYEE;
        }

        #endregion ICommand Members
    }
}
