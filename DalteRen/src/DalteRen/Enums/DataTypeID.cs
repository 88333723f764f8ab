namespace DalteRen.Enums
{
    //enum is used to as safe link to a menu item to avoid errors by "hardcoded" string ids
    public enum DataTypeID
    {
        /// <summary>
        /// Values run without gaps from 4601 to 4611, so each member has its own number.
        /// </summary>
        DATATYPE_SESSION = 4601,
        DATATYPE_PACKAGE = 4602,
        DATATYPE_PROJECT = 4603,
        DATATYPE_EMPLOYEE = 4604,
        DATATYPE_COST = 4605,
        DATATYPE_ACCESS = 4606,
        DATATYPE_CUSTOMER = 4607,
        DATATYPE_GROUP = 4608,
		DATATYPE_ATTACHMENT = 4609,
		DATATYPE_ATTACHMENTTYPE = 4610,
		DATATYPE_WORKPLAN = 4611

	}
}
