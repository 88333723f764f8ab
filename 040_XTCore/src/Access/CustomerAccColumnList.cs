using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	/// <summary>
	/// Lists the customer columns that can carry per-employee access rights; table id 1 is passed
	/// to the base list.
	/// </summary>
	public class CustomerAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsCustomer column)
		{
			// The display name comes from the shared column-name lookup, and the enum value
			// doubles as the column id.
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.CUSTOMER, (int) column), "", (int) column);
		}
		public CustomerAccColumnList(AccessControl accControl) : base(1, accControl)
		{
			items.Add(CreateColumn(ColumnsCustomer.NUMBER));
			items.Add(CreateColumn(ColumnsCustomer.PASSPORTNO));
			items.Add(CreateColumn(ColumnsCustomer.ADDRESS));
			items.Add(CreateColumn(ColumnsCustomer.TELEFON));
			items.Add(CreateColumn(ColumnsCustomer.NAME));
			items.Add(CreateColumn(ColumnsCustomer.CONTACT));
			items.Add(CreateColumn(ColumnsCustomer.EMAIL));
			items.Add(CreateColumn(ColumnsCustomer.NOTES));
			items.Add(CreateColumn(ColumnsCustomer.MAIN_REF));
			items.Add(CreateColumn(ColumnsCustomer.PROMOTER));
			items.Add(CreateColumn(ColumnsCustomer.SALES_SOURCE));
			items.Add(CreateColumn(ColumnsCustomer.PASSPORT_DATE));
			items.Add(CreateColumn(ColumnsCustomer.DISCOUNT));
			// Runs only after every column is added, so the loaded data can apply to the complete
			// list.
			LoadData();
		}
	}
}
