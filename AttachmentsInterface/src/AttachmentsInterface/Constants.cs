/*
 * Holds shared string constants: a relative service address suffix and two module name keys.
 */
namespace AttachmentsInterface
{
    public class Constants
    {
        #region fields
        public const string ServiceAdressSuffix = "Attachments/";
        public const string AttachmentsTypeModule = "AttachmentsTypeModule";
        public const string AttachmentsNodeModule = "AttachmentsNodeModule";
        #endregion

        #region methods
        #endregion
    }
}
