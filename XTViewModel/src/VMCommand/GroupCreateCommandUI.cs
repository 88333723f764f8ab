/*
 * Sends a new group to the server, keeps the ID the server returns, and reloads the group list
 * through VMTools. Undo asks the server to undo its last group-create action and reloads the list.
 */
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Creates a group on the server and stores the new ID in the group object.
    /// </summary>
    public class GroupCreateCommandUI : UICommand
    {
        private GroupData _group;

        public GroupCreateCommandUI(GroupData group)
        {
            _group = group;
        }

        public bool Execute(int contextHandle)
        {
            // With the ID written back, a later GroupDeleteCommandUI built on this same object
            // deletes by the right AutoID.
            _group.AutoID = CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.CreateGroup(_group);
            VMTools.Default.RefreshGroups();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPCREATE;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_GroupCreate;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_GROUPCREATE);
            VMTools.Default.RefreshGroups();
            return true;
        }
    }
}
