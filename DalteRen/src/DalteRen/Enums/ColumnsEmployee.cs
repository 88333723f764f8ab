/*
 * Numbers employee columns from 1 to 23 without gaps, then 28, 29 and 42, so zero and the skipped
 * numbers match no member.
 */
namespace DalteRen.Enums
{
    public enum ColumnsEmployee 
    {
        LOGIN = 1,
        SURNAME = 2,
        PRENAME = 3,
        STREET = 4,
        POSTALCODE = 5,
        PLACE = 6,
        PHONEBUSINESS = 7,
        PHONEPRIVATE = 8,
        FAXBUSINESS = 9,
        FAXPRIVATE = 10,
        EMAILPRIVATE = 11,
        MOBILEPRIVATE = 12,
        WAGEINTERN = 13,
        WORKINGHOURS = 14,
        VACATIONDAYSPA = 15,
        VACATIONDAYSLEFT = 16,
        BIRTHDATE = 17,
        OVERTIME = 18,
        EMAILBUSINESS = 19,
        DEPARTMENT =20,
        REMARK = 21,
        INITIAL = 22,
        ARCHIVE=23,


        /// <summary>
        /// Values 24 to 27 are unassigned, so casting one of them gives a value with no name.
        /// </summary>
        OVERTIMEDATE = 28,
        ALWAYSUSEXTPASSWORD = 29,

        GROUPS = 42
    }
}
