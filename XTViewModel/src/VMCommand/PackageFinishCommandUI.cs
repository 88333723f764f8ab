/*
 * A reversible command finishes a node's package, or reactivates it when the flag is false,
 * through the server chosen by the context handle, and then refreshes the node. The same flag
 * chooses the header text. Undo asks the server to undo the last finish-node action and refreshes
 * the node in the same way.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class PackageFinishCommandUI : UICommand
    {
        private readonly UINode _node;
        /// <summary>
        /// True finishes the node and false reactivates it, and both cases share one action ID.
        /// </summary>
        private readonly bool _finish;

        public PackageFinishCommandUI(UINode node, bool finish)
        {
            this._node = node;
            this._finish = finish;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.FinishNode(this._node.Package.AutoID, this._finish);
            this._node.RefreshData(true, false);
            return true;
        }

        public string GetHeader()
        {
            return this._finish ? CommonStrings.Strings.Header_FinishNode : CommonStrings.Strings.Header_ReactivateNode;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_FINISHNODE;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(this.GetActionID());
            this._node.RefreshData(true, false);
            return true;
        }
    }
}
