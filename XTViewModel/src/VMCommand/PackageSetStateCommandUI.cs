/*
 * Sets a package's state on the server, then copies the same state into the local package and
 * every loaded descendant. Execute does this copying with a depth-first recursion. Undo does not
 * copy states back. It asks the server to undo this action ID and redraws the node.
 */
using CommonStrings;
using DalteRen;
using DalteRen.Enums;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class PackageSetStateCommandUI : UICommand
    {
        private UINode _node;

        private NodeState _state;

        public PackageSetStateCommandUI(UINode node, NodeState state)
        {
            _node = node;

            _state = state;
        }

        /// <summary>
        /// Recurses depth-first through Childs, giving every loaded descendant this command's state
        /// and refreshing it. Children that are not loaded are not touched here.
        /// </summary>
        private void RefreshChilds(UINode node)
        {
            foreach(UINode child in node.Childs)
            {        
                child.Package.NodeState = _state;

                child.RefreshData(true);

                RefreshChilds(child);
            }
        }

        public bool Execute(int contextHandle)
        {
            var back = CurrentBackend.CurrentServer.Instance(contextHandle);

            back.PackageMethods.SetState(_node.Package.AutoID, _state);

            // Set locally before the refresh so the node shows the new state without waiting for
            // the server copy.
            _node.Package.NodeState = _state;

            _node.RefreshData(true);

            this.RefreshChilds(this._node);

            return true;
        }

        /// <summary>
        /// RefreshData(true) refreshes the top node and, through it, every loaded descendant.
        /// </summary>
        public bool Undo(int contextHandle)
        {
            var back = CurrentBackend.CurrentServer.Instance(contextHandle);
            back.Server.UndoLastCommand(this.GetActionID());

            _node.RefreshData(true);

            return true;
        }

        public string GetHeader() => Strings.Header_SetNodeState;

        public short GetActionID() => SharedConst.ACTION_SETNODESTATE;
    }
}
