/*
 * A reversible command moves a batch of costs to a target node, or to the root, one server call
 * per cost. It then refreshes the target and every distinct node the costs came from. Undo sends a
 * single undo request for the move-cost action ID. It then refreshes the target and the node of
 * the first cost only.
 */
using System.Collections.Generic;
using System.Linq;
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostMoveCommandUI : UICommand
    {
        private TreeNodeBase _targetnode;
        /// <summary>
        /// The costs are copied into a list owned by this command, so later changes to the caller's
        /// sequence do not change what is moved.
        /// </summary>
        private List<UICost> _costs = new List<UICost>();

        public CostMoveCommandUI(IEnumerable<UICost> costs, TreeNodeBase targetNode)
        {
            _costs.AddRange(costs);
            _targetnode = targetNode;
        }

        public bool Execute(int contextHandle)
        {
            int newtargetNodeID = 0;
            // A root target is sent as -1. Any other target is cast to a UINode and its package
            // AutoID is sent, so the target must be either a RootNode or a UINode.
            if (_targetnode is RootNode)
            {
                newtargetNodeID = -1;
            }
            else
            {
                newtargetNodeID = (_targetnode as UINode).Package.AutoID;
            }
            var pm = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            // The source nodes are collected before any move. Nulls are dropped and each node is
            // kept once, so costs from nodes A, A and a null node give the single list [A] and one
            // refresh.
            var sourceNodes = _costs.Select(c => c.UINode).Where(n => n != null).Distinct().ToList();
            foreach (var cost in _costs)
            {
                pm.MoveCost(cost.Cost.AutoID, newtargetNodeID);
            }
            (_targetnode as UINode)?.Refresh(false, false);
            foreach (var sourceNode in sourceNodes)
            {
                sourceNode.Refresh(false, false);
            }
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_MOVECOST;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_MoveCost;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            (_targetnode as UINode)?.Refresh(false, false);
            _costs.FirstOrDefault()?.UINode?.Refresh(false, false);
            return true;
        }
    }
}
