/*
 * Stores a new session under a package on the server and writes the returned ID back into the UI
 * session. Undo reverts the last create-session action and refreshes the session's node.
 */
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class SessionAddCommandUI : UICommand
    {
        private PackageData _package;

        private UISession _uiSession;

        public SessionAddCommandUI(PackageData package, UISession uiSession)
        {
            _package = package;

            _uiSession = uiSession;
        }

        public bool Execute(int contextHandle)
        {
            int newID = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.AddSession(_package, _uiSession.Session);
            // The new ID and the package are written back so later edit, delete or move commands
            // address the stored session.
            _uiSession.Session.AutoID = newID;
            _uiSession.Session.PackageID = _package.AutoID;
            // The session is now stored, so it is no longer held as the unstored one.
            VMTools.Default.UnstoredSession = null;

            // The date of the added session is kept in the shared VMTools defaults.
            VMTools.Default.LastSessionDate = _uiSession.Session.Date;

            return true;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_AddSession;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            // The refresh is skipped when the session has no node.
            _uiSession.XTNode?.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_CREATESESSION;
        }
    }
}
