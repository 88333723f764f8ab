namespace BelriLio
{
    public class TALDATECUserFieldsConst
    {
        public const string ModuleID = "TALDATECUserFields";

        /// <summary>
        /// Evaluates to "TALDATECUserFieldsSmallTab"; changing ModuleID changes this identifier
        /// too.
        /// </summary>
        public const string SmallTabID = ModuleID + "SmallTab";
    }

    public class Constants
    {
        /// <summary>
        /// Evaluates to "TALDATECUserFields/", so the service address ends with the module ID and a
        /// slash.
        /// </summary>
        public const string ServiceAdressSuffix = TALDATECUserFieldsConst.ModuleID + "/";
    }
}
