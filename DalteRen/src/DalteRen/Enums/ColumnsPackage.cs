/*
 * Numbers package columns, but not in declaration order: the lock and web columns are far above
 * the rest, and 10 and 21 to 49 are unassigned.
 */
namespace DalteRen.Enums
{
    public enum ColumnsPackage
    {
        CUSTOMER = 1,
        STARTDATE = 2,
        TARGETDATE = 3,
        WAGEINTERN = 4,
        WAGEEXTERN = 5,
        DESCRIPTION = 6,
        MEMO = 7,
        DEBITHOURS = 8,
        CREDITHOURS = 9,

        /// <summary>
        /// CREDITLOCK, DEBITLOCK and WEBACCESS use 163 to 165, although they are declared between 9
        /// and 11.
        /// </summary>
        CREDITLOCK = 163,
        DEBITLOCK = 164,

        WEBACCESS = 165,

        PRIORITY = 11,
        PROJECTNO = 12,
        EMPLOYEES = 13,
        CONTACTS = 14,

        PROGRESS = 15,
        OFFEREDHOURS = 16,
        CALCHOURS = 17,
        BILLTYPE = 18,
        PREPAREDHOURS = 19,
        BILLEDHOURS = 20,
        /// <summary>
        /// From 50, node state and the cost columns run without gaps through 60, and RESPONSIBLE
        /// follows at 61.
        /// </summary>
        NODESTATE = 50,
        NETCOST = 51,
        GROSSCOST =52,
        DEBITCOST = 53,
        CALCULATEDCOST = 54,
        OFFEREDCOST = 55,
        COSTBILLTYPE = 56,
        COSTDEBITLOCK = 57,
        COSTCREDITLOCK = 58,
        PREPAREDCOST = 59,
        BILLEDCOST = 60,

        RESPONSIBLE = 61
    }
}
