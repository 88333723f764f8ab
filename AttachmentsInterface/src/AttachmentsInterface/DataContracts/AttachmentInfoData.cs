/*
 * Serializable record for one stored attachment version: its IDs, file reference, owner, type,
 * size, checkout employee and comments. Every property is a DataMember, so all of them cross the
 * service contract. Clone hands this object and a fresh instance to InterfaceTools.CloneForType.
 */
using System;
using System.Runtime.Serialization;
using DalteRen;
using DalteRen.Enums;

namespace AttachmentsInterface.DataContracts
{
    [DataContract]
    public class AttachmentInfoData
    {
        #region fields
        [DataMember]
        public Int32 AutoID { get; set; }
        /// <summary>
        /// Int16, so version numbers above 32767 cannot be represented.
        /// </summary>
        [DataMember]
        public Int16 VersionNr { get; set; }
        [DataMember]
        public Int32 FileID { get; set; }
        [DataMember]
        public Int32 DataID { get; set; }
        [DataMember]
        public DataType DataType { get; set; }
        [DataMember]
        public Int32 EmployeeID { get; set; }
        [DataMember]
        public Int32 FileTypeId { get; set; }
        [DataMember]
        public String FileName { get; set; }
        [DataMember]
        public DateTime StorageTime { get; set; }
        [DataMember]
        public String Remark { get; set; }
        [DataMember]
        public Int32 CheckoutEmployeeID { get; set; }
        [DataMember]
        public Int64 FileSize { get; set; }
        [DataMember]
        public String VersionComment { get; set; }
        [DataMember]
        public String Memo { get; set; }
        [DataMember]
        public String LocalFilePath { get; set; }
        [DataMember]
        public Boolean IsNewest { get; set; }
        #endregion

        #region methods
        public AttachmentInfoData Clone()
        {
            AttachmentInfoData result = new AttachmentInfoData();
            // How deep the copy is depends on CloneForType, not on this method.
            InterfaceTools.CloneForType<AttachmentInfoData>(this, result);
            return result;
        }
        #endregion
    }
}
