using DalteRen;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Saves a changed cost on the server.
    /// </summary>
    public class CostEditCommandUI : UICommand
    {
        private UICost _cost;

        public CostEditCommandUI(UICost changedCost)
        {
            _cost = changedCost;
        }

        public bool Execute(int contextHandle)
        {
            // The refresh runs before the edit is sent, so it reloads the state from before the
            // change.
            _cost.UINode.Refresh(false, false);
            CurrentBackend.CurrentServer.Instance().Server.GetPackageMethods().EditCost(_cost.Cost);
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
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            if (_cost.UINode != null)
            {
                _cost.UINode.Refresh(false, false);
            }
            return true;
        }
    }
}
