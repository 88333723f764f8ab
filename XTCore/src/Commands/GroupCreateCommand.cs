/*
 * Creates an employee group from GroupData after checking add access and validating it, and writes
 * it with Group.InsertIntoDB. The new database ID goes into CreatedAutoID. Members are set in a
 * second step only when EmployeeIDs has entries, followed by a refresh of the employee cache. Undo
 * deletes the group by CreatedAutoID through GroupDeleteCommand.DeleteGroup. Validate is also
 * called by GroupEditCommand.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.Employees;
using XTModel;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable creation of an employee group with its members; Undo deletes the group.
    /// </summary>
    public class GroupCreateCommand : ICommand
    {
        protected XTApplication _app;
        protected GroupData _group;
        /// <summary>
        /// Database ID of the new group, valid only after Execute has succeeded.
        /// </summary>
        public int CreatedAutoID = -1;

        public static GroupCreateCommand Create(XTApplication app, GroupData group)
        {
            return new GroupCreateCommand(app, group);
        }

        public GroupCreateCommand(XTApplication app, GroupData group)
        {
            _app = app;
            _group = group;
        }

        /// <summary>
        /// Validates the group data against its annotations.
        /// </summary>
        internal static void Validate(GroupData group)
        {
            ICollection<ValidationResult> valRes = new List<ValidationResult>();
            // The final true checks every property attribute, not only Required; the collected
            // messages become the exception text.
            if (!Validator.TryValidateObject(group, new ValidationContext(group), valRes, true))
            {
                throw new ValidationException(InterfaceTools.GetValidationText(valRes, typeof(GroupData)));
            }
        }

        public void Execute()
        {
            if (!_app.Access.StaffColumns.HasAddAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            Validate(_group);
            Entities ent = XTDatabase.XTDatabase.GetContext();
            Group group = new Group(_group);
            group.InsertIntoDB(ent);
            // Read from the group after insertion, once the database has given it an ID; Undo
            // deletes by this value.
            CreatedAutoID = group.AutoID;
            _app.GetLog().AddLog(GetActionID(), "Create group " + group.Name, Constants.DATATYPE_GROUP, CreatedAutoID, string.Empty, InterfaceTools.LogThis(group, typeof(GroupData)));
            // A null or empty member list skips both the member step and the cache refresh.
            if (_group.EmployeeIDs != null && _group.EmployeeIDs.Any())
            {
                // Uses the cached group fetched by the new ID rather than the local object, so the
                // cached instance gets the members.
                Group.GetGroup(CreatedAutoID).SetEmployees(ent, _group.EmployeeIDs, _app, GetActionID());
                Employee.RefreshCache();
            }
        }

        public void Undo()
        {
            if (!_app.Access.StaffColumns.HasAddAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            // Read before deletion so that the log keeps the data of the removed group.
            string oldData = InterfaceTools.LogThis(Group.GetGroup(CreatedAutoID), typeof(GroupData));
            GroupDeleteCommand.DeleteGroup(_app, CreatedAutoID);
            _app.GetLog().AddLog(GetActionID(), "Undo action: create group " + _group.Name, Constants.DATATYPE_GROUP, CreatedAutoID, oldData, string.Empty);
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_GroupCreate; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPCREATE;
        }
    }
}
