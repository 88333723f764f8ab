using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	/// <summary>
	/// Lists the session columns that can carry per-employee access rights, under table id 14.
	/// </summary>
	public class SessionAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsSession column)
		{
			// The enum value is both the name lookup key and the stored column id.
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.SESSION, (int)column), "", (int)column);
		}
		public SessionAccColumnList(AccessControl accControl) : base(14, accControl)
		{
			items.Add(CreateColumn(ColumnsSession.NUMBER));
			items.Add(CreateColumn(ColumnsSession.NOTE));
			items.Add(CreateColumn(ColumnsSession.STARTTIME));
			items.Add(CreateColumn(ColumnsSession.ENDTIME));
			items.Add(CreateColumn(ColumnsSession.BILLNO));
			items.Add(CreateColumn(ColumnsSession.PRICE));
			items.Add(CreateColumn(ColumnsSession.ROOMNO));
			items.Add(CreateColumn(ColumnsSession.PAYED));
			items.Add(CreateColumn(ColumnsSession.SAVETIME));
			items.Add(CreateColumn(ColumnsSession.SAVEUSER));
			// Must follow the adds so the loaded data covers every listed column.
			LoadData();
		}
	}
}
