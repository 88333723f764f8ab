using System;


using DalteRen;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Costs;
using XTCore.ConClasses;


namespace XTCore.Commands
{
    public class CostDeleteCommand : ICommand
    {
        #region fields
        private UserPackage _node;
        private Cost _cost;
        #endregion

        #region public
        /// <summary>
        /// Factorymethode zum sicheren Erstellen von CostDeleteCommands
        /// </summary>
        /// <param name="costToDelete">CostData in dem die zu löschende Kostengruppe mitgeliefert wird</param>
        /// <param name="application">Anwendung</param>
        public static CostDeleteCommand Create( CostData costToDelete, XTApplication application )
        {
            return new CostDeleteCommand( costToDelete, application );
        }

        /// <summary>
        /// The package is loaded here so the cost's parent is initialised before the Cost is built
        /// from the data.
        /// </summary>
        public CostDeleteCommand( CostData costToDelete, XTApplication application )
        {
            //costToDelete parent needs to be initialized
            UserPackage parentPackage = application.GetUserPackage( costToDelete.PackageID );

            _cost = new Cost( costToDelete, application );
        }
        #endregion public

        #region ICommand Members

        public string Header
        {
            get
            {
                return CommonStrings.Strings.Header_DeleteCost;
            }
        }
        /// <summary>
        /// Deletes a Cost, so that costs are disabled and not able to hold any session.
        /// Mind that costs are assigned to a packageIF
        /// </summary>
        public void Execute()
        {
            // Stored here, not in the constructor, so Undo can tell whether Execute has run.
            _node = _cost.Node;
            //cost model is okay
            ConCost costController = new ConCost( _cost );
            String logData = InterfaceTools.LogThis( _cost, typeof( CostData ) );

            String reason;
            // Only deleted when the cost controller allows editing; otherwise its reason is
            // thrown.
            if( costController.CanEdit( out reason ) )
            {
                ConNode nodeController = new ConNode( _cost.Node );
                nodeController.DeleteCost( _cost );

                String logOldData = string.Empty;

                String text = string.Format( "Removing Cost from Node {0}\r\n{1}", _node.Path.ToString(), InterfaceTools.LogThis( _cost, typeof( CostData ) ) );
                _node.Application.GetLog().AddLog( SharedConst.ACTION_DELETECOST, text, Constants.DATATYPE_COST, _cost.AutoID, logData, logOldData );
            }
            else
            {
                throw new ApplicationException( reason );
            }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_DELETECOST;
        }

        /// <summary>
        /// Re-adds the deleted cost through a new add command, which writes its own log entry after
        /// this one.
        /// </summary>
        public void Undo()
        {
            if( _node == null )
                throw new ApplicationException( "The command DeleteCost was not yet executed" );

            _node.Application.GetLog().AddLog( SharedConst.ACTION_DELETECOST, "Undoing Delete Cost", Constants.DATATYPE_COST, _cost.AutoID, "", "" );

            //clone the _cost without model-information
            CostAddCommand addCost = new CostAddCommand( _node, _cost, _node.Application );
            addCost.Execute();
        }
        #endregion


    }
}
