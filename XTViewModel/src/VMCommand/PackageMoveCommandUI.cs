/*
 * Moves a package node under another node or to the top level. Execute first refuses moves that
 * change nothing or would put a node inside its own subtree. It then calls the backend and, only
 * if that returns, rearranges the in-memory tree on the dispatcher thread. Execute records the old
 * parent for Undo. Undo asks the server to undo the move and puts the node back there.
 */
using System;
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class PackageMoveCommandUI : UICommand
    {
        protected TreeNodeBase _target;

        protected TreeNodeBase _oldParent;

        protected UINode _nodeToMove;

        protected bool _moveAccess;

        protected System.Windows.Threading.Dispatcher _dispatcher;

        public PackageMoveCommandUI(TreeNodeBase target, UINode nodeToMove, bool moveAccess, System.Windows.Threading.Dispatcher dispatcher)
        {
            _target = target;
            _nodeToMove = nodeToMove;
            _moveAccess = moveAccess;
            _dispatcher = dispatcher;
        }

        public bool Execute(int contextHandle)
        {
            int targetID;

            IPackageMethods iXTPackageMethods = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            UINode targetNode = null;

            // A RootNode target becomes backend ID -1 and leaves targetNode null, which means the
            // top level.
            if (_target is RootNode)
            {
                targetID = -1;
            }
            else
            {
                targetNode = _target as UINode;
                targetID = targetNode.Package.AutoID;
            }

            // Rejects a move onto the current parent. For a top-level node and a root target, both
            // sides are null, so this also returns false.
            if (targetNode == _nodeToMove.Parent as UINode)
                return false;

            // Walks from the target up through its ancestors. Finding the moved node means the
            // target is inside its own subtree. For example, moving A onto its grandchild C checks
            // C, then B, then A, and stops.
            UINode walker = targetNode;
            while (walker != null)
            {
                if (walker.Package.AutoID == _nodeToMove.Package.AutoID)
                    return false;

                walker = (walker.Parent) as UINode;
            }

            // Taken before the move so Undo knows where the node came from and which branch to
            // refresh.
            _oldParent = _nodeToMove.Parent;

            try
            {
                iXTPackageMethods.MovePackage(targetID, _nodeToMove.Package, _moveAccess);

                // If MovePackage throws, this never runs and the local tree stays as it was.
                _dispatcher.RunOrInvoke((Action)(() =>
                {
                    _nodeToMove.MoveTo(targetNode, targetID == -1);

                    _oldParent?.ForceRefresh();
                    _nodeToMove.RefreshWithChilds();
                    _nodeToMove.Refresh();
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }

        public bool Undo(int contextHandle)
        {
            var back = CurrentBackend.CurrentServer.Instance(contextHandle);
            back.Server.UndoLastCommand(this.GetActionID());

            // Taken before the node is moved back, so the branch it leaves can be refreshed
            // afterwards.
            UINode tempParent = _nodeToMove.Parent as UINode;

            _dispatcher.RunOrInvoke((Action)(() =>
            {
                // A null old parent means the node started at the top level.
                if (_oldParent == null)
                {
                    _nodeToMove.MoveTo(null, true);
                }
                else
                {
                    _nodeToMove.MoveTo(_oldParent as UINode, false);

                    _oldParent.ForceRefresh();
                }

                tempParent?.ForceRefresh();
            }));

            return true;
        }

        public string GetHeader() => CommonStrings.Strings.Header_MovePackage;

        public short GetActionID() => SharedConst.ACTION_MOVENODE;
    }
}
