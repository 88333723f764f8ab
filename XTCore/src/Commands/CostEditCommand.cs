/*
 * Replaces a cost's stored values with edited ones and can reverse the change. The constructor
 * loads the stored cost by the edited data's AutoID as the original, and wraps the incoming data
 * as the changed cost. Execute records the changed cost's node in _package, which also marks the
 * command as executed. It then has a ConNode apply the update from original to changed and logs
 * both snapshots. Undo calls the same update with the two costs swapped.
 */
using System;

using DalteRen;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Costs;
using XTCore.ConClasses;

namespace XTCore.Commands
{
    public class CostEditCommand : ICommand
    {
        #region fields
        private Cost _originalCost;
        private Cost _changedCost;
        private UserPackage _package;
        #endregion

        #region constructors
        /// <summary>
        /// Factorymethode zum Erzeugen von CostEditCommands. Es wird sichergestellt, 
        /// dass der originalCost noch nicht verändert wurde
        /// </summary>
        public static CostEditCommand Create( CostData changedCost, XTApplication app )
        {
            return new CostEditCommand( changedCost, app );
        }

        public CostEditCommand( CostData changedCost, XTApplication app )
        {
            // The original comes from the application by ID, so it holds the stored values, not
            // the caller's.
            _originalCost = app.CreateCostByID( changedCost.AutoID );
            _changedCost = new Cost( changedCost, app );
        }
        #endregion

        #region ICommand Members

        public string Header
        {
            get
            {
                return CommonStrings.Strings.Header_EditCost;
            }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EDITCOST;
        }

        public void Execute()
        {
            // _package stays null until Execute runs, and Undo checks that to refuse running
            // first.
            _package = _changedCost.Node;

            string info = InterfaceTools.LogThis( _originalCost, typeof( CostData ) );

            ConNode nodeController = new ConNode( _package );
            nodeController.UpdateCost( _originalCost, _changedCost );

            String logData = InterfaceTools.LogThis( _changedCost, typeof( CostData ) );
            String text = string.Format( "Changing Cost in Node {0}\r\nOld: {1}\r\n New: {2}", _package.Path.ToString(), InterfaceTools.LogThis( _originalCost, typeof( CostData ) ), InterfaceTools.LogThis( _changedCost, typeof( CostData ) ) );
            // The old and new slots get the original and changed snapshots. The free text repeats
            // both with the node path.
            _package.Application.GetLog().AddLog( SharedConst.ACTION_EDITCOST, text, Constants.DATATYPE_COST, _originalCost.AutoID, info, logData );
        }

        public void Undo()
        {
            if( _package == null )
                throw new ApplicationException( "The command EditCost was not yet executed" );

            string info = InterfaceTools.LogThis( _changedCost, typeof( CostData ) );

            ConNode nodeController = new ConNode( _package );
            // The argument order is reversed from Execute, which turns the changed cost back into
            // the original.
            nodeController.UpdateCost( _changedCost, _originalCost );
            String logText = string.Format( "Undo Changing Costs in Node {0}\r\nOld(Restored): {1}\r\n New(obsolete): {2}", _package.Path.ToString(), InterfaceTools.LogThis( _originalCost, typeof( CostData ) ),
                InterfaceTools.LogThis( _changedCost, typeof( CostData ) ) );

            String logData = InterfaceTools.LogThis( _originalCost, typeof( CostData ) );
            _package.Application.GetLog().AddLog( SharedConst.ACTION_EDITCOST, logText, Constants.DATATYPE_COST, _changedCost.AutoID, info, logData );
        }


        #endregion
    }
}
