/*
 * Moves a cost to another package node and can move it back. The constructor resolves the target
 * node, loads the cost by ID and records its current node before any move, which is where Undo
 * returns it. Both directions go through ConCost.MoveTo and log one snapshot taken before the move
 * and one after.
 */
using System;


using DalteRen;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Costs;
using XTCore.ConClasses;

namespace XTCore.Commands
{
	public class CostMoveCommand : ICommand
	{
		#region Fields
		protected Cost _cost;
		protected UserPackage _target;
		protected UserPackage _oldParent;
		#endregion

		#region Constructors
		public static CostMoveCommand Create(int costID, int targetID, XTApplication application)
		{
			return new CostMoveCommand(costID, targetID, application);
		}

		public CostMoveCommand(int costID, int targetID, XTApplication application)
		{
			_target = application.GetUserPackage(targetID);
			_cost = new Cost(costID, application);
			// This is captured in the constructor because MoveTo changes the cost's node. After
			// the move, the old parent can no longer be read from the cost.
			_oldParent = _cost.Node;
		}
		#endregion

		#region ICommand Members
		public void Execute()
		{
			String logData = InterfaceTools.LogThis(_cost, typeof(CostData));

			ConCost costController = new ConCost(_cost);
			costController.MoveTo(_target);

			String logOldData = InterfaceTools.LogThis(_cost, typeof(CostData));
			// The pre-move snapshot is passed first as old data and the post-move one second.
			_target.Application.GetLog().AddLog(SharedConst.ACTION_MOVECOST, "Move cost", Constants.DATATYPE_COST, _cost.AutoID, logData, logOldData); // add action to log
		}

		public void Undo()
		{
			String logData = InterfaceTools.LogThis(_cost, typeof(CostData));
			ConCost costController = new ConCost( _cost );
			costController.MoveTo( _oldParent );

			String logOldData = InterfaceTools.LogThis(_cost, typeof(CostData));
			_target.Application.GetLog().AddLog(SharedConst.ACTION_MOVECOST, "Undo action: Move cost", Constants.DATATYPE_COST, _cost.AutoID, logData, logOldData); // add action to log
		}


		public string Header
		{
			get { return CommonStrings.Strings.Header_MoveCost; }
		}

		public short GetActionID()
		{
			return SharedConst.ACTION_MOVECOST;
		}
		#endregion
	}
}
