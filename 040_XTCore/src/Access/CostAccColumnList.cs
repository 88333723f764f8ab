using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	/// <summary>
	/// Lists the cost columns that can carry per-employee access rights, under table id 17.
	/// </summary>
	public class CostAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsCost column)
		{
			// Same pattern as the other lists: the enum value becomes the column id.
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.COST, (int)column), "", (int)column);
		}
		public CostAccColumnList(AccessControl accControl) : base(17, accControl)
		{
			items.Add(CreateColumn(ColumnsCost.LOCATION));
			items.Add(CreateColumn(ColumnsCost.CATEGORY));
			items.Add(CreateColumn(ColumnsCost.COST_PIECE));
			items.Add(CreateColumn(ColumnsCost.COST_MIN));
			items.Add(CreateColumn(ColumnsCost.COST_HOUR));
			items.Add(CreateColumn(ColumnsCost.COST_PACKAGE));
			items.Add(CreateColumn(ColumnsCost.COST_MONEY));
			items.Add(CreateColumn(ColumnsCost.TYPE));
			// Called last so all columns exist when data is loaded.
			LoadData();
		}
	}
}
