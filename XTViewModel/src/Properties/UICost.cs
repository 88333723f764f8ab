/*
 * Wraps a cost record for display, exposing read-only text for its date, people and amounts. The
 * constructor that takes a node also writes that node's package ID into the passed cost, so the
 * caller's record is changed. The other constructor leaves the cost untouched and XTNode null.
 */
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTViewModel.Properties
{
    public class UICost
    {
        #region Properties               
        public CostData Cost { get; set; }
        
        public UINode XTNode { get; set; }
        #endregion

        public UICost(CostData cost, UINode xtNode)
        {
            this.Cost = cost;
            // Needs a node whose Package is set, and overwrites any PackageID the cost already
            // had.
            this.Cost.PackageID = xtNode.Package.AutoID;

            this.XTNode = xtNode;
        }

        public UICost(CostData cost)
        {           
            this.Cost = cost;
            this.XTNode = null;           
        }

        #region Formatted strings
        public string DateText => Cost.Date.ToShortDateString();

        public string Description => Cost.Description;

        public string Memo => Cost.Memo;

        /// <summary>
        /// Reads through EmployeeData without a null check, so the employee data must be filled in
        /// before this text is bound.
        /// </summary>
        public string EmployeeText => Cost.EmployeeData.DisplayName;

        public string ResponsibleText => Cost.ResponsibleData.DisplayName; 

        /// <summary>
        /// Both currency properties format through the shared VMTools helper, so net and gross show
        /// the same way.
        /// </summary>
        public string NetCostText => VMTools.DecimalToCurr(Cost.NetCost);

        public string GrossCostText => VMTools.DecimalToCurr(Cost.GrossCost);

        #endregion
    }
}
