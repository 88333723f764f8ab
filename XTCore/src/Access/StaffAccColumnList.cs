using System;
using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	/// <summary>
	/// Lists the employee columns that can carry per-employee access rights, under table id 5.
	/// </summary>
	public class StaffAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsEmployee column)
		{
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.Employee, (int)column), "", (int)column);
		}
		public StaffAccColumnList(AccessControl accControl) : base((int)TableID.EMPLOYEE, accControl)
		{
			foreach (ColumnsEmployee column in Enum.GetValues(typeof(ColumnsEmployee)))
				items.Add(CreateColumn(column));
			LoadData();
		}
	}
}
