/*
 * Wraps a CostData record for binding and keeps its net and gross amounts consistent through the
 * category's offset. The constructor stamps the record with the owning node's package ID. Setting
 * CategoryID, NetCost or GrossCost recomputes the other amount and raises a change notice for it.
 * Update copies another record's values through these same setters in a fixed order.
 */
using DalteRen;
using System;
using System.Linq;
using System.ComponentModel;
using DalteRen.DataContracts;

namespace XTViewModel
{
    public class UICost : INotifyPropertyChanged
    {
        #region Properties
        public CostData Cost { get; set; }
        public UINode UINode { get; set; }
        public bool IsReadOnly { get; set; }
        #endregion

        #region FieldNotification
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Constructors
        public UICost(CostData cost, UINode uINode)
        {
            Cost = cost;
            // Overwrites any PackageID the incoming record already had; a null uINode or Package
            // throws here.
            Cost.PackageID = uINode.Package.AutoID;
            UINode = uINode;
        }
        #endregion

        #region Public properties
        public string DateText { get { return Cost.Date.ToShortDateString(); } }
        public string NetCostText { get { return VMTools.DecimalToCurr(Cost.NetCost); } }
        public string GrossCostText { get { return VMTools.DecimalToCurr(Cost.GrossCost); } }
        public int CategoryID
        {
            get { return Cost.CategoryID; }
            set
            {
                Cost.CategoryID = value;
                // SingleOrDefault yields null when no category has this ID and throws if two share
                // it. With null, gross equals net; otherwise gross is net times one plus the
                // offset, so net 100 with offset 0.19 gives 119.
                Cost.Category = VMTools.Default.CostCategories.SingleOrDefault(cat => cat.AutoID == value);
                Cost.GrossCost = Cost.Category == null ? Cost.NetCost : Cost.NetCost * (1m + Cost.Category.Offset);
                NotifyPropertyChanged("GrossCost");
            }
        }
        public EmployeeData Responsible
        {
            get { return Cost.ResponsibleData; }
            set { Cost.ResponsibleID = (value == null ? 0 : value.AutoID); Cost.ResponsibleData = value; }
        }
        public decimal NetCost
        {
            get { return Cost.NetCost; }
            set { Cost.NetCost = value; Cost.GrossCost = Cost.Category == null ? value : value * (1m + Cost.Category.Offset); NotifyPropertyChanged("GrossCost"); }
        }
        public decimal GrossCost
        {
            get { return Cost.GrossCost; }
            // Net is derived by dividing by one plus the offset, so gross 119 with offset 0.19
            // gives 100; an offset of exactly -1 makes the divisor zero and throws.
            set { Cost.GrossCost = value; Cost.NetCost = Cost.Category == null ? value : value / (1m + Cost.Category.Offset); NotifyPropertyChanged("NetCost"); }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// CategoryID goes first so the category is in place before the amounts are recomputed.
        /// GrossCost goes last, so the final net is derived from cost.GrossCost and replaces the
        /// net assigned just before it.
        /// </summary>
        public void Update(CostData cost)
        {
            CategoryID = cost.CategoryID;
            Responsible = cost.ResponsibleData;
            NetCost = cost.NetCost;
            GrossCost = cost.GrossCost;
        }
        #endregion
    }
}
