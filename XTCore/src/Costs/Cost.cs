/*
 * Represents one booked cost and keeps its package node alongside the data-contract fields. A Cost
 * is built from a COSTS row, from another CostData, or by loading the row by id. The two row-based
 * paths share AssignData, and every path sets PackagePath and PackageProgress from the resolved
 * node. Writes go the other way through InternalDBUpdate, used by both UpdateInDB and
 * InsertIntoDB, while MoveTo changes only the node of the stored row. Each write method calls
 * SaveChanges on the given context, or on a newly fetched one when none is passed.
 */
using System;
using System.Linq;
using XTCore.Employees;
using XTModel;

namespace XTCore.Costs
{
    #region Cost
    public class Cost : DalteRen.DataContracts.CostData, ICloneable
    {
        #region Eigenschaften

        private UserPackage _node;
        public UserPackage Node
        {
            get { return _node; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Nullable ids and amounts become 0. The category, employee and responsible objects are
        /// looked up only when their column has a value, and are stored as clones; they stay null
        /// when the lookup returns null.
        /// </summary>
        protected void AssignData(COSTS data)
        {
            AutoID = data.AUTOID;
            Date = data.BOOKDATE;
            NetCost = data.NETCOST ?? 0;
            GrossCost = data.GROSSCOST ?? 0;
            CategoryID = data.CATEGORYID ?? 0;
            if (data.CATEGORYID.HasValue)
                Category = ((DalteRen.DataContracts.CostCategoryData)XTCore.Costs.CostCategory.GetCategory(data.CATEGORYID.Value))?.Clone();
            EmployeeID = data.EMPLOYEEID ?? 0;
            if (data.EMPLOYEEID.HasValue)
                EmployeeData = ((DalteRen.DataContracts.EmployeeData)XTCore.Employees.Employee.GetEmployee(EmployeeID))?.Clone();
            ResponsibleID = data.RESPONSIBLE ?? 0;
            if (data.RESPONSIBLE.HasValue)
                ResponsibleData = ((DalteRen.DataContracts.EmployeeData)Employee.GetEmployee(ResponsibleID))?.Clone();
            PackageID = data.NODEID;
            Description = XTDatabase.XTDatabase.ConvertNullToEmpty(data.DESCRIPTION);
            Memo = XTDatabase.XTDatabase.ConvertNullToEmpty(data.MEMO);
        }

        public Cost(COSTS data, UserPackage userPackage)
        {
            _node = userPackage;
            AssignData(data);
            PackagePath = _node.Path.ToString();
            PackageProgress = _node.Progress;
        }

        /// <summary>
        /// Fields are copied from baseObj by CloneForType. PackagePath and PackageProgress are set
        /// after the copy, so they come from the node found by PackageID.
        /// </summary>
        public Cost(DalteRen.DataContracts.CostData baseObj, XTApplication app)
        {
            _node = app.GetUserPackage(baseObj.PackageID);
            DalteRen.InterfaceTools.CloneForType(baseObj, this);
            PackagePath = _node.Path.ToString();
            PackageProgress = _node.Progress;
        }

        public Cost(int costID, XTApplication app)
        {
            // SingleOrDefault throws if more than one row has this AutoID; no row gives null and
            // the ApplicationException below.
            COSTS data = XTDatabase.XTDatabase.GetContext().COSTS.Where(Cost => Cost.AUTOID == costID).SingleOrDefault();
            if (data == null)
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CostID: " + costID.ToString());
            _node = app.GetUserPackage(data.NODEID);
            AssignData(data);
            PackageProgress = _node.Progress;
            PackagePath = _node.Path.ToString();
        }

        public object Clone()
        {
            // The copy is shallow: reference fields such as Node and Category are shared with the
            // original.
            return (Cost)this.MemberwiseClone();
        }

        /// <summary>
        /// Updated das gegebene objekt von Datacontract 
        /// Updated nicht AutoID und NodeID
        /// </summary>
        protected void InternalDBUpdate(COSTS data)
        {
            // Only the date part is stored, so 14:30 on a day is written as midnight of that day.
            // A ResponsibleID of 0 or less is written as NULL, whereas a CategoryID of 0 is
            // written as 0.
            data.BOOKDATE = Date.Date;
            data.NETCOST = NetCost;
            data.GROSSCOST = GrossCost;
            data.CATEGORYID = CategoryID;
            data.EMPLOYEEID = EmployeeID;
            data.RESPONSIBLE = ResponsibleID > 0 ? ResponsibleID : new int?();
            data.DESCRIPTION = Description;
            data.MEMO = Memo;
        }

        /// <summary>
        /// Updated das zugehörige Datenbankobjekt
        /// </summary>
        public void UpdateInDB(XTModel.Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            COSTS data = ent.COSTS.Where(cost => cost.AUTOID == AutoID).FirstOrDefault();
            if (data == null)
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CostID: " + AutoID.ToString());

            InternalDBUpdate(data);
            ent.SaveChanges();
        }

        public void InsertIntoDB(UserPackage node, Employee user, Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            COSTS data = new COSTS();
            data.NODEID = node.AutoID;
            data.EMPLOYEEID = user.AutoID;
            InternalDBUpdate(data);
            _node = node;
            ent.COSTS.Add(data);
            ent.SaveChanges();
            // The id is read back after SaveChanges, once the database has assigned it.
            AutoID = data.AUTOID;
        }

        /// <summary>
        /// Only the stored row's NODEID and PackageID change; _node, PackagePath and
        /// PackageProgress keep the old package.
        /// </summary>
        public void MoveTo(Package targetNode, Entities ent)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            COSTS data = ent.COSTS.Where(cost => cost.AUTOID == AutoID).FirstOrDefault();
            if (data == null)
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CostID: " + AutoID.ToString());

            data.NODEID = targetNode.AutoID;
            PackageID = targetNode.AutoID;

            ent.SaveChanges();
        }
        #endregion
    }
    #endregion
}
