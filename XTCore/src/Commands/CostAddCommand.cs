/*
 * Adds a cost to a package node and can remove it again. The constructor resolves the node from
 * the package's ID and writes that ID into the given CostData before wrapping it in a Cost, so the
 * caller's object changes too. Execute and Undo each go through a new ConNode for the same node
 * and write one log entry carrying the cost's data.
 */
using System;


using DalteRen;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Costs;
using XTCore.ConClasses;


namespace XTCore.Commands
{
    /// <summary>
    /// Klasse zum Erstellen von Costs
    /// </summary>
    public class CostAddCommand : ICommand
    {
        #region fields
        private Cost _cost;
        private UserPackage _node;
        #endregion

        #region constructors
        public static CostAddCommand Create( PackageData package, CostData cost, XTApplication application )
        {
            return new CostAddCommand( package, cost, application );
        }

        public CostAddCommand( PackageData package, CostData cost, XTApplication application )
        {
            _node = application.GetUserPackage( package.AutoID );
            // Sets PackageID from package.AutoID so the cost points at the node resolved on the
            // line above, whatever the incoming data held.
            cost.PackageID = package.AutoID;

            _cost = new Cost( cost, _node.Application );
        }
        #endregion

        #region ICommand Members

        public void Execute()
        {
            ConNode node = new ConNode( _node );

            string logOldData = String.Empty;
            node.AddCost( _cost );

            string logData = InterfaceTools.LogThis( _cost, typeof( CostData ) );
            String text = string.Format( "Adding Cost to Node {0}\r\n{1}", _node.Path.ToString(), InterfaceTools.LogThis( _cost, typeof( CostData ) ) );
            // The cost's AutoID is read after AddCost. The old-data slot is empty because no cost
            // existed before.
            _node.Application.GetLog().AddLog( SharedConst.ACTION_CREATECOST, text, Constants.DATATYPE_COST, _cost.AutoID, logOldData, logData );

        }

        public void Undo()
        {
            String logData = InterfaceTools.LogThis( _cost, typeof( CostData ) );

            ConNode node = new ConNode( _node );
            node.DeleteCost( _cost );
            string logOldData = String.Empty;

            String text = string.Format( "Undo Cost Add to Node {0}\r\n{1}", _node.Path.ToString(), InterfaceTools.LogThis( _cost, typeof( CostData ) ) );
            // The arguments are in reverse order from Execute: the cost snapshot is the old data
            // and the empty string is the new data.
            _node.Application.GetLog().AddLog( SharedConst.ACTION_DELETECOST, text, Constants.DATATYPE_COST, _cost.AutoID, logData, logOldData );
        }

        public string Header
        {
            get
            {
                return CommonStrings.Strings.Header_AddCost;
            }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CREATECOST;
        }
        #endregion
    }
}
