/*
 * Maps attachment database rows to and from the attachment data contract this class extends.
 * Building from a row copies every column, turning null numeric and time columns into defaults,
 * the table ID into a data type and the "Y" flag into a bool. InsertIntoDB does the reverse onto a
 * new row and adds it to the given context without saving it, so the caller must call SaveChanges.
 */
using AttachmentsInterface.DataContracts;
using DalteRen;
using XTModel;
namespace AttachmentsCore.Classes
{
    public class AttachmentInfo : AttachmentsInterface.DataContracts.AttachmentInfoData
    {
        private void FillFromDataObject(ATTACHMENT data)
        {
            AutoID = data.AUTOID;
            CheckoutEmployeeID = data.CHECKOUTEMPID.GetValueOrDefault();
            DataID = data.DATAID;
            DataType = InterfaceTools.TableIDToDataType((int)data.TABLEID);
            EmployeeID = data.EMPLOYEEID.GetValueOrDefault();
            FileID = data.FILEID;
            FileName = data.FILENAME;
            FileSize = data.FILESIZE.GetValueOrDefault();
            FileTypeId = data.FILETYPE.GetValueOrDefault();
            LocalFilePath = data.LOCALFILEPATH;
            Memo = data.MEMO;
            Remark = data.REMARK;
            StorageTime = data.STORAGETIME.GetValueOrDefault();
            VersionComment = data.VERSIONCOMMENT;
            VersionNr = data.VERSIONNR;
            // Any value other than "Y", including null, reads as false; writing back always stores
            // "Y" or "N".
            IsNewest = data.ISNEWEST == "Y";
        }

        private void WriteToDataObject(ATTACHMENT data)
        {
            data.CHECKOUTEMPID = CheckoutEmployeeID;
            data.DATAID = DataID;
            data.TABLEID = InterfaceTools.DataTypeToTableID(DataType);
            data.EMPLOYEEID = EmployeeID;
            data.FILEID = FileID;
            data.FILENAME = FileName;
            data.FILESIZE = FileSize;
            data.FILETYPE = FileTypeId;
            data.LOCALFILEPATH = LocalFilePath;
            data.MEMO = Memo;
            data.REMARK = Remark;
            data.STORAGETIME = StorageTime;
            data.VERSIONCOMMENT = VersionComment;
            data.VERSIONNR = VersionNr;
            data.ISNEWEST = IsNewest ? "Y" : "N";
            // AutoID is copied only when positive, so an object with AutoID 0 leaves the new row's
            // AUTOID at its default.
            if (AutoID > 0)
            {
                data.AUTOID = AutoID;
            }
        }
        public AttachmentInfo(ATTACHMENT data)
        {
            FillFromDataObject(data);
        }

        public AttachmentInfo()
        {
        }

        /// <summary>
        /// The row is only added to the context; it is written when the caller saves that context.
        /// </summary>
        public ATTACHMENT InsertIntoDB(XTModel.Entities context)
        {
            var att = new ATTACHMENT();
            WriteToDataObject(att);
            context.ATTACHMENT.Add(att);
            return att;
        }
    }
}
