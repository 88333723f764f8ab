/*
 * A reversible command adds one cost to the package of the cost's node through the server's
 * package methods, and then refreshes that node. Undo asks the server to undo the last create-cost
 * action and refreshes the node only if the cost has one.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostAddCommandUI : UICommand
    {
        private XTViewModel.UICost _cost;

        public CostAddCommandUI(UICost cost)
        {
            _cost = cost;
        }

        public bool Execute(int contextHandle)
        {
            // A cost without a node has no package to add to, so nothing is done for it.
            if (_cost.UINode == null)
            {
                return false;
            }
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.GetPackageMethods().AddCost(_cost.UINode.Package, _cost.Cost);
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }

        public bool Undo(int contextHandle)
        {
            // Undo always reports true, and any exception from the server call is not caught here.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CREATECOST;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_AddCost;
        }
    }
}
