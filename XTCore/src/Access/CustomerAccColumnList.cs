/*
 * Builds the access-column list for customer data. It passes 1 and the access control to the base
 * class and adds one AccColumn per listed ColumnsCustomer value, thirteen in all, in the order
 * shown.
 */
using DalteRen.Enums;
using DalteRen;

namespace XTCore.Access
{
	public class CustomerAccColumnList : AccColumnList
	{
		protected AccColumn CreateColumn(ColumnsCustomer column)
		{
			// The enum value picks the display name under DataType.Customer and also becomes the
			// column's number.
			return new AccColumn(this, DalteRen.InterfaceTools.GetColName(DalteRen.Enums.DataType.Customer, (int) column), "", (int) column);
		}
		public CustomerAccColumnList(AccessControl accControl) : base(1, accControl)
		{
			items.Add(CreateColumn(ColumnsCustomer.NAME));
			items.Add(CreateColumn(ColumnsCustomer.STREET));
			items.Add(CreateColumn(ColumnsCustomer.POSTALCODE));
			items.Add(CreateColumn(ColumnsCustomer.POSTBOX));
			items.Add(CreateColumn(ColumnsCustomer.PLACE));
			items.Add(CreateColumn(ColumnsCustomer.SUPPLIERID));
			items.Add(CreateColumn(ColumnsCustomer.WAGEEXTERN));
			items.Add(CreateColumn(ColumnsCustomer.PHONE));
			items.Add(CreateColumn(ColumnsCustomer.FAX));
			items.Add(CreateColumn(ColumnsCustomer.EMAIL));
			items.Add(CreateColumn(ColumnsCustomer.MEMO));
			items.Add(CreateColumn(ColumnsCustomer.CONTACT));
			items.Add(CreateColumn(ColumnsCustomer.EMPLOYEE));
			// LoadData runs only after every column is in items, so it sees the complete list.
			LoadData();
		}
	}
}
