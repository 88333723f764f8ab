/*
 * Builds the access-column list for session data. It passes 14 and the access control to the base
 * class and adds ten AccColumn entries, one per listed ColumnsSession value.
 */
using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	public class SessionAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsSession column)
		{
			// The name comes from GetColName under DataType.Session. The enum value is also the
			// column's number.
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.Session, (int)column), "", (int)column);
		}
		public SessionAccColumnList(AccessControl accControl) : base(14, accControl)
		{
			items.Add(CreateColumn(ColumnsSession.DATE));
			items.Add(CreateColumn(ColumnsSession.STARTTIME));
			items.Add(CreateColumn(ColumnsSession.ENDTIME));
			items.Add(CreateColumn(ColumnsSession.HOURS));
			items.Add(CreateColumn(ColumnsSession.PAUSE));
			items.Add(CreateColumn(ColumnsSession.EMPLOYEE));
			items.Add(CreateColumn(ColumnsSession.DESCRIPTION));
			items.Add(CreateColumn(ColumnsSession.MEMO));
			items.Add(CreateColumn(ColumnsSession.WAGEINTERN));
			items.Add(CreateColumn(ColumnsSession.WAGEEXTERN));
			// Called last, once all ten columns are in items.
			LoadData();
		}
	}
}
