/*
 * Sends the whole changed group object to the server and reloads the group list through VMTools,
 * unlike the cost category and customer edits, which reload only on undo. Undo asks the server to
 * undo its last group-edit action.
 */
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Saves a changed group on the server and reloads the group list.
    /// </summary>
    public class GroupEditCommandUI : UICommand
    {
        private GroupData _group;

        public GroupEditCommandUI(GroupData group)
        {
            _group = group;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.EditGroup(_group);
            VMTools.Default.RefreshGroups();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPEDIT;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_GroupEdit;
        }

        public bool Undo(int contextHandle)
        {
            // The list is reloaded after the undo so the view shows the group's restored values.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_GROUPEDIT);
            VMTools.Default.RefreshGroups();
            return true;
        }
    }
}
