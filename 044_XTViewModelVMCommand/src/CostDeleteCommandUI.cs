using DalteRen;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Deletes a cost on the server.
    /// </summary>
    public class CostDeleteCommandUI : UICommand
    {
        private UICost _cost;

        public CostDeleteCommandUI(UICost changedCost)
        {
            _cost = changedCost;
        }

        public bool Execute(int contextHandle)
        {
            // The node is refreshed before the delete, so the view may still show the cost until
            // the next refresh.
            _cost.UINode.Refresh(false, false);
            CurrentBackend.CurrentServer.Instance().Server.GetPackageMethods().DeleteCost(_cost.Cost);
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
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }
    }
}
