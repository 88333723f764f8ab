/*
 * Numbers eight cost columns from 1 to 8, so zero names no column.
 */
namespace DalteRen.Enums
{
    public enum ColumnsCost
    {
	    EMPLOYEE = 1,
	    RESPONSILBE = 2,
	    BOOKDATE = 3,
	    CATEGORY = 4,
	    NETCOST = 5,
	    GROSSCOST = 6,
	    DESCRIPTION = 7,
	    MEMO = 8,
    }
}
