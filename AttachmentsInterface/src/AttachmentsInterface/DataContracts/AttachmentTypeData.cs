/*
 * Serializable attachment type with title, description, allowed suffixes and memo; Clone copies it
 * into a new instance through InterfaceTools.CloneForType.
 */
using System;
using System.Runtime.Serialization;
using DalteRen;

namespace AttachmentsInterface.DataContracts
{
    [DataContract]
    public class AttachmentTypeData
    {
        #region fields
        [DataMember]
        public Int32 AutoID { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public String Description { get; set; }
        /// <summary>
        /// The initializer applies only to objects built with new; DataContractSerializer does not
        /// run it when deserializing, so a received value may still be null.
        /// </summary>
        [DataMember]
        public String Suffixes { get; set; } = string.Empty;
        [DataMember]
        public String Memo { get; set; }
        #endregion

        #region methods
        public AttachmentTypeData Clone()
        {
            AttachmentTypeData result = new AttachmentTypeData();
            InterfaceTools.CloneForType<AttachmentTypeData>(this, result);
            return result;
        }
        #endregion
    }
}
