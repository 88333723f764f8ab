using System;
using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	/// <summary>
	/// Lists the package columns that can carry per-employee access rights, under table id 2; the
	/// letters of its table row are the tree-wide package rights (AccessPackage.treeCode).
	/// </summary>
	public class PPAccColumnList : AccColumnList
	{
		protected override char AddCode { get { return Constants.ACC_EXPANDTREE; } }

		protected AccColumn CreateColumn(ColumnsPackage column)
		{
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.Package, (int)column), "", (int)column);
		}
		public PPAccColumnList(AccessControl accControl) : base((int)TableID.PROJECTS, accControl)
		{
			foreach (ColumnsPackage column in Enum.GetValues(typeof(ColumnsPackage)))
				items.Add(CreateColumn(column));
			LoadData();
		}
	}
}
