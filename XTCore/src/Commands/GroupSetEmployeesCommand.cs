/*
 * Replaces a group's member list and sets the former list again on Undo. Execute reads the current
 * member IDs before calling SetEmployees. Both directions check edit access, go through the cached
 * group from Group.GetGroup, and refresh the employee cache afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;
using DalteRen;
using XTCore.Employees;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable replacement of a group's members; Undo sets the former members again.
    /// </summary>
    public class GroupSetEmployeesCommand : ICommand
    {
        protected XTApplication _app;
        protected int _groupID;
        /// <summary>
        /// Copied with ToList so that the caller's sequence is evaluated once and later changes to
        /// it do not matter.
        /// </summary>
        protected List<int> _employeeIDs;
        /// <summary>
        /// Filled by Execute; Undo relies on Execute having run first.
        /// </summary>
        protected List<int> _originalIDs;

        public static GroupSetEmployeesCommand Create(XTApplication app, int groupID, IEnumerable<int> employeeIDs)
        {
            return new GroupSetEmployeesCommand(app, groupID, employeeIDs);
        }

        public GroupSetEmployeesCommand(XTApplication app, int groupID, IEnumerable<int> employeeIDs)
        {
            _app = app;
            _groupID = groupID;
            _employeeIDs = employeeIDs.ToList();
        }

        protected void SetEmployees(IEnumerable<int> employeeIDs)
        {
            if (!_app.Access.StaffColumns.HasEditAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            // The cached group is the one the packages hold, so their resolved employees follow.
            Group.GetGroup(_groupID).SetEmployees(XTDatabase.XTDatabase.GetContext(), employeeIDs, _app, GetActionID());
            // Refreshed after each change, so employee data reflects the new membership.
            Employee.RefreshCache();
        }

        public void Execute()
        {
            // Read before the change; these are the IDs that Undo sets again.
            _originalIDs = Group.GetGroup(_groupID).Employees.Select(em => em.AutoID).ToList();
            SetEmployees(_employeeIDs);
        }

        public void Undo()
        {
            SetEmployees(_originalIDs);
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_GroupSetEmployees; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPSETEMPLOYEES;
        }
    }
}
