/*
 * Numbers session columns from 1 to 8, then skips to 13 and 14 for the two wage columns.
 */
namespace DalteRen.Enums
{
    public enum ColumnsSession
    {
        DATE = 1,
        STARTTIME = 2,
        ENDTIME = 3,
        HOURS = 4,
        PAUSE = 5,
        EMPLOYEE = 6,
        DESCRIPTION = 7,
        MEMO = 8,

        WAGEINTERN = 13,
        WAGEEXTERN = 14
    }
}
