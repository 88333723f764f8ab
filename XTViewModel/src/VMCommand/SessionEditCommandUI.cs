/*
 * Sends the edited session to the server and clears the shared unstored-session slot. Undo reverts
 * the server's last edit-session action.
 */
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class SessionEditCommandUI : UICommand
    {
        private UISession _sessionToEdit;

        public SessionEditCommandUI(UISession session)
        {
            _sessionToEdit = session;
        }

        public bool Execute(int contextHandle)
        {
            // Unlike Undo, Execute does not refresh the session's node.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.GetPackageMethods().EditSession(_sessionToEdit.Session);
            // The slot is emptied only after EditSession returns; if that call throws, the slot is
            // kept.
            VMTools.Default.UnstoredSession = null;
            return true;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_EditSession;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            _sessionToEdit.XTNode?.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_EDITSESSION;
        }
    }
}
