
/*
 * Edits a cost category and can restore its earlier values. The constructor clones the category
 * that CostCategory.GetCategory currently returns as the original, and builds the changed version
 * from the incoming data. Execute and Undo each write one version through a new database context,
 * log both snapshots and clear the category cache so later lookups reload.
 */
using XTModel;

using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;

using XTCore.Costs;
using System.Security;

namespace XTCore.Commands
{
	public class CostCategoryEditCommand : ICommand
	{
		#region fields
		private CostCategory _original;
		private CostCategory _changed;
		private XTApplication _application;
		#endregion

		#region constructors
		public static CostCategoryEditCommand Create(CostCategoryData category, XTApplication application)
		{
			return new CostCategoryEditCommand(category, application);
		}

		public CostCategoryEditCommand(CostCategoryData category, XTApplication application)
		{
			// Cloning keeps Undo's copy apart from the cached object.
			_original = CostCategory.GetCategory(category.AutoID).Clone() as CostCategory;
			_changed = new CostCategory(category);
			_application = application;
		}
		#endregion

		#region ICommand Members

		public string Header
		{
			get { return CommonStrings.Strings.Caption_EditCostCategory; }
		}

		public void Execute()
		{
			// Both cost and accountancy rights are required. Missing either one throws before
			// anything is written.
			if (!_application.Access.HasCostAccess || !_application.Access.HasAccountancyAccess)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}

			XTModel.Entities context = XTDatabase.XTDatabase.GetContext();
			string logOldData = InterfaceTools.LogThis(_original, typeof(CostCategoryData));

			_changed.UpdateInDB(context);

			string logData = InterfaceTools.LogThis(_changed, typeof(CostCategoryData));
			_application.GetLog().AddLog(GetActionID(), "Edit cost category", Constants.DATATYPE_COST, _original.AutoID, logOldData, logData);

			//Clear cache
			CostCategory.ClearCache();

		}

		public short GetActionID()
		{
			return SharedConst.ACTION_EDITCOSTCATEGORY;
		}

		/// <summary>
		/// Undo makes no access check and writes the original back. The snapshot of the changed
		/// values goes in the log as old data.
		/// </summary>
		public void Undo()
		{
			string logData = InterfaceTools.LogThis(_changed, typeof(CostCategoryData));

			XTModel.Entities context = XTDatabase.XTDatabase.GetContext();

			_original.UpdateInDB(context);
			string logOldData = InterfaceTools.LogThis(_original, typeof(CostCategoryData));
			_application.GetLog().AddLog(GetActionID(), "Undo editing cost category", Constants.DATATYPE_COST, _original.AutoID, logData, logOldData);

			//Clear cache
			CostCategory.ClearCache();
		}
		#endregion
	}
}
