/*
 * Removes a group on the server by the AutoID of the held group object and reloads the group list
 * through VMTools. Undo passes the group-delete action ID to the server's undo and reloads the
 * list.
 */
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Deletes a group by its ID and reloads the group list.
    /// </summary>
    public class GroupDeleteCommandUI : UICommand
    {
        private GroupData _group;

        public GroupDeleteCommandUI(GroupData group)
        {
            _group = group;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.DeleteGroup(_group.AutoID);
            VMTools.Default.RefreshGroups();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPDELETE;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_GroupDelete;
        }

        public bool Undo(int contextHandle)
        {
            // Undo names the action constant directly rather than calling GetActionID, which
            // returns the same value.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_GROUPDELETE);
            VMTools.Default.RefreshGroups();
            return true;
        }
    }
}
