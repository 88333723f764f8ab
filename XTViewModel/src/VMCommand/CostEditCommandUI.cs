/*
 * A reversible command sends one edited cost through the server's package methods and then
 * refreshes the cost's node. Execute calls Refresh on the node without a null check, so it expects
 * a node to be present. Undo asks the server to undo the last edit-cost action and refreshes the
 * node only if there is one.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostEditCommandUI : UICommand
    {
        private UICost _cost;

        public CostEditCommandUI(UICost changedCost)
        {
            _cost = changedCost;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.GetPackageMethods().EditCost(_cost.Cost);
            // The refresh runs after the edit is sent, so it shows the stored change.
            _cost.UINode.Refresh(false, false);
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EDITCOST;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_EditCost;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }
    }
}
