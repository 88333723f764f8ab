/*
 * Builds the access-column list for cost data. It passes 17 and the access control to the base
 * class, adds one AccColumn for each listed ColumnsCost value, then calls LoadData.
 */
using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	public class CostAccColumnList : AccColumnList
	{
		/// <summary>
		/// The enum value picks the display name under DataType.Cost and also becomes the column's
		/// number. The second text is empty.
		/// </summary>
		protected AccColumn CreateColumn(ColumnsCost column)
		{
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.Cost, (int)column), "", (int)column);
		}
		public CostAccColumnList(AccessControl accControl) : base(17, accControl)
		{
			items.Add(CreateColumn(ColumnsCost.EMPLOYEE));
			items.Add(CreateColumn(ColumnsCost.RESPONSILBE));
			items.Add(CreateColumn(ColumnsCost.BOOKDATE));
			items.Add(CreateColumn(ColumnsCost.CATEGORY));
			items.Add(CreateColumn(ColumnsCost.NETCOST));
			items.Add(CreateColumn(ColumnsCost.GROSSCOST));
			items.Add(CreateColumn(ColumnsCost.DESCRIPTION));
			items.Add(CreateColumn(ColumnsCost.MEMO));
			LoadData();
		}
	}
}
