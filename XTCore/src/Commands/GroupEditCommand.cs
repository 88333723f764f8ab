/*
 * Keeps the group as loaded and the group as given. Execute and Undo call Write with the two
 * swapped, so Undo writes the former values back through UpdateInDB. Write checks edit access,
 * validates the target with GroupCreateCommand.Validate and logs old and new data.
 */
using System.Security;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.Employees;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable change of a group's name, description and memo (members: GroupSetEmployeesCommand).
    /// </summary>
    public class GroupEditCommand : ICommand
    {
        protected XTApplication _app;
        protected Group _original;
        protected Group _changed;

        public static GroupEditCommand Create(XTApplication app, GroupData group)
        {
            return new GroupEditCommand(app, group);
        }

        public GroupEditCommand(XTApplication app, GroupData group)
        {
            _app = app;
            // Read when the command is constructed, so the values Undo restores are those at that
            // moment, not when Execute ran.
            _original = new Group(Group.GetGroup(group.AutoID));
            _changed = new Group(group);
        }

        /// <summary>
        /// Only to is written and validated; from serves as the old value in the log.
        /// </summary>
        protected void Write(Group from, Group to, string message)
        {
            if (!_app.Access.StaffColumns.HasEditAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            GroupCreateCommand.Validate(to);
            to.UpdateInDB();
            _app.GetLog().AddLog(GetActionID(), message + to.Name, Constants.DATATYPE_GROUP, to.AutoID,
                InterfaceTools.LogThis(from, typeof(GroupData)), InterfaceTools.LogThis(to, typeof(GroupData)));
        }

        public void Execute()
        {
            Write(_original, _changed, "Edit group ");
        }

        public void Undo()
        {
            // Undo also needs edit access and passes validation.
            Write(_changed, _original, "Undo action: edit group ");
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_GroupEdit; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPEDIT;
        }
    }
}
