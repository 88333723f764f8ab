/*
 * Moves a set of sessions to a target node on the server, one call per session, then refreshes the
 * target. Undo reverts the last move-sessions action and refreshes both the target and the source.
 */
using System.Collections.Generic;
using System.Linq;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class SessionMoveCommandUI : UICommand
    {
        private TreeNodeBase _targetnode;

        private List<UISession> _sessions = new List<UISession>();

        public SessionMoveCommandUI(IEnumerable<UISession> sessions, TreeNodeBase targetNode)
        {
            _sessions.AddRange(sessions);

            _targetnode = targetNode;
        }

        public bool Execute(int contextHandle)
        {
            int targetId = 0;

            // The root stands for no package and is sent as -1. Any other target must be a UINode,
            // because otherwise the cast yields null and reading AutoID throws.
            if (_targetnode is RootNode)
                targetId = -1;
            else
                targetId = (_targetnode as UINode).Package.AutoID;

            DalteRen.IPackageMethods packageMethods = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            foreach (UISession session in _sessions)
            {
                packageMethods.MoveSession(session.Session.AutoID, targetId);
            }

            (_targetnode as UINode)?.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_MOVESESSIONS;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_MoveSession;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            (_targetnode as UINode)?.Refresh(false, false);
            // Only the first session's node is refreshed as the source, so sessions taken from
            // other nodes keep their current view.
            _sessions.FirstOrDefault()?.XTNode?.Refresh(false, false);
            return true;
        }
    }
}
