/*
 * A reversible command deletes one cost through the server's package methods and then refreshes
 * the node that held it. Execute expects the cost to have a node, because it calls Refresh on it
 * without a check. Undo asks the server to undo the last delete-cost action and refreshes the node
 * only when one is present.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostDeleteCommandUI : UICommand
    {
        private UICost _cost;

        public CostDeleteCommandUI(UICost changedCost)
        {
            _cost = changedCost;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.GetPackageMethods().DeleteCost(_cost.Cost);
            // The node is refreshed after the delete, so the view no longer shows the cost.
            _cost.UINode.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_DELETECOST;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_DeleteCost;
        }

        public bool Undo(int contextHandle)
        {
            // Any exception from the server call reaches the caller, and the refresh is skipped.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }
    }
}
