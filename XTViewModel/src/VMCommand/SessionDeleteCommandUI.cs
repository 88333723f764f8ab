/*
 * Deletes one session on the server and refreshes its node. Undo reverts the server's last
 * delete-session action and refreshes the same node.
 */
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class SessionDeleteCommandUI : UICommand
    {
        private UISession _session;

        public SessionDeleteCommandUI(UISession session)
        {
            _session = session;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.DeleteSession(_session.Session);
            // The null check skips the refresh for sessions with no node, both here and in Undo.
            _session.XTNode?.Refresh(false, false);
            return true;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_DeleteSession;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            _session.XTNode?.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_DELETESESSION;
        }
    }
}
