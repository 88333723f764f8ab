/*
 * Deletes a cost category as an undoable command. The constructor clones the cached category by
 * id. Execute checks cost and accountancy rights and refuses when any cost still references the
 * category. Otherwise it deletes the category through a fresh context, commits, logs the category
 * as old data and an empty string as new, then clears the cache. Undo re-inserts the clone and
 * logs the reverse.
 */
using System;
using System.Linq;

using XTModel;


using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;

using XTCore.Costs;
using System.Security;

namespace XTCore.Commands
{
	public class CostCategoryDeleteCommand : ICommand
	{
		#region fields
		private CostCategory _category;
		private XTApplication _application;
		#endregion

		#region constructors
		public static CostCategoryDeleteCommand Create(CostCategoryData category, XTApplication application)
		{
			return new CostCategoryDeleteCommand(category, application);
		}

		public CostCategoryDeleteCommand(CostCategoryData category, XTApplication application)
		{
			// A clone is stored so Undo can re-insert the category as it was even after the cached
			// entry is gone.
			_category = CostCategory.GetCategory(category.AutoID).Clone() as CostCategory;
			_application = application;
		}
		#endregion

		#region ICommand Members
		public string Header
		{
			get { return CommonStrings.Strings.Caption_DeleteCostCategory; }
		}

		public void Execute()
		{
			if (!_application.Access.HasCostAccess || !_application.Access.HasAccountancyAccess)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}

			XTModel.Entities context = XTDatabase.XTDatabase.GetContext();

			//check for existing costs
			if (context.COSTS.Any(cost => cost.CATEGORYID == _category.AutoID))
			{
				// Thrown before anything is deleted, so a category still used by costs stays in
				// place and nothing is logged.
				throw new ApplicationException(CommonStrings.Strings.Error_CostCategoryHasCosts);
			}

			//delete in Database
			string logData = InterfaceTools.LogThis(_category, typeof(CostCategoryData));
			string logOldData = string.Empty;
			_category.DeleteInDB(context);
			context.SaveChanges();
			// The images are the reverse of the add command: the deleted category is the
			// before-image and the empty string is the after-image.
			_application.GetLog().AddLog(GetActionID(), "Delete cost category", Constants.DATATYPE_COST, _category.AutoID, logData, logOldData);

			//Clear cache
			CostCategory.ClearCache();

		}

		public short GetActionID()
		{
			return SharedConst.ACTION_DELETECOSTCATEGORY;
		}

		/// <summary>
		/// Re-inserts without repeating the rights check done in Execute.
		/// </summary>
		public void Undo()
		{
			XTModel.Entities context = XTDatabase.XTDatabase.GetContext();

			string logOldData = string.Empty;

			_category.InsertIntoDB(context);
			context.SaveChanges();
			string logData = InterfaceTools.LogThis(_category, typeof(CostCategoryData));
			// The undo entry reuses the delete action id, so only its text tells it apart from the
			// delete entry.
			_application.GetLog().AddLog(GetActionID(), "Undo deleting cost category", Constants.DATATYPE_COST, _category.AutoID, logOldData, logData);

			//Clear cache
			CostCategory.ClearCache();
		}
		#endregion
	}
}
