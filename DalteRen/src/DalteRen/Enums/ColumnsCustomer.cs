/*
 * Numbers thirteen customer columns from 1 to 13 without gaps; the default value zero matches none
 * of them.
 */
namespace DalteRen.Enums
{
    public enum ColumnsCustomer 
    {
        NAME = 1,
        STREET = 2,
        POSTALCODE = 3,
        POSTBOX = 4,
        PLACE = 5,
        SUPPLIERID = 6,
        WAGEEXTERN = 7,
        PHONE = 8,
        FAX = 9,
        EMAIL = 10,
        MEMO = 11,
        CONTACT = 12,
        EMPLOYEE = 13   

    }
}
