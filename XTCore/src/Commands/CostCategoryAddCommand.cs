/*
 * Adds a cost category as an undoable command. Execute requires both cost and accountancy rights,
 * inserts the category through a fresh database context and commits. It then logs an empty
 * before-image with the new category and clears the category cache, so later lookups reload. Undo
 * passes the same instance to the delete command, which repeats the rights check and refuses if
 * costs already use the category.
 */
using System;

using XTModel;


using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;

using XTCore.Costs;
using System.Security;

namespace XTCore.Commands
{
	public class CostCategoryAddCommand : ICommand
	{
		#region fields
		private CostCategory _category;
		private XTApplication _application;
		#endregion

		#region constructors
		public static CostCategoryAddCommand Create(CostCategoryData category, XTApplication application)
		{
			return new CostCategoryAddCommand(category, application);
		}

		public CostCategoryAddCommand(CostCategoryData category, XTApplication application)
		{
			// Built straight from the incoming data; Undo deletes this same instance through the
			// delete command.
			_category = new CostCategory(category);
			_application = application;
		}


		#endregion

		#region ICommand Members

		public string Header
		{
			get { return CommonStrings.Strings.Caption_AddCostCategory; }
		}

		public void Execute()
		{
			// Both cost and accountancy rights are required, here and in the edit and delete
			// commands.
			if (!_application.Access.HasCostAccess || !_application.Access.HasAccountancyAccess)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}

			string logOldData = String.Empty;

			XTModel.Entities context = XTDatabase.XTDatabase.GetContext();
			_category.InsertIntoDB(context);
			context.SaveChanges();

			// Logged only after SaveChanges returns, so a failed insert leaves no log entry.
			string logData = InterfaceTools.LogThis(_category, typeof(CostCategoryData));
			_application.GetLog().AddLog(GetActionID(), "Add new cost category", Constants.DATATYPE_COST, _category.AutoID, logOldData, logData);

			//Clear cache
			CostCategory.ClearCache();
		}

		public short GetActionID()
		{
			return SharedConst.ACTION_CREATECOSTCATEGORY;
		}

		public void Undo()
		{
			// The delete command clears the cache itself, so the ClearCache after it repeats that
			// step.
			CostCategoryDeleteCommand undoDeleteCmd = new CostCategoryDeleteCommand(_category, _application);
			undoDeleteCmd.Execute();

			//Clear cache
			CostCategory.ClearCache();
		}
		#endregion
	}
}
