namespace DalteRen.Enums
{
    //attention: this enum can be saved in the last search to the hdd
    //do not change the values without defining mappings or clearing the stored searches
    public enum TableID
    {
        /// <summary>
        /// Values are not contiguous: 4, 6 and 8 to 12 have no member.
        /// </summary>
        CUSTOMER = 1,
        PROJECTS = 2,
        PACKAGE = 3,
        EMPLOYEE = 5,
        CONTACT = 7,
        HOURS = 13,
        SESSIONS = 14,
        PROTOCOLS = 15,
        GROUPS = 16,
        COSTS = 17,
        COSTCATEGORIES = 18,
        SUBSTRACTIONS = 19
    }
}
