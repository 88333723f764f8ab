/*
 * WCF service contract for attachments; every operation is an OperationContract that exchanges the
 * DataContract types. All operations except IsAvailable take an Int32 handle as their first
 * argument. The operation set matches IAttachments, which drops the handle and adds
 * SetSessionData.
 */
using System;
using System.Collections.Generic;
using DalteRen;
using System.ServiceModel;
using AttachmentsInterface.DataContracts;

namespace AttachmentsInterface.WcfIntefaces
{
    [ServiceContract]
    public interface IAttachmentService
    {
        [OperationContract]
        IEnumerable<AttachmentTypeData> GetAttachmentTypes(Int32 handle);
        [OperationContract]
        Int32 AddAttachmentType(Int32 handle, AttachmentTypeData attachmentType);
        [OperationContract]
        void EditAttachmentType(Int32 handle, AttachmentTypeData attachmentType);
        [OperationContract]
        void DeleteAttachmentType(Int32 handle, Int32 attachmentTypeId);
        
        [OperationContract]
        IEnumerable<AttachmentInfoData> GetNodeAttachmentInfos(Int32 handle, Int32 nodeID, Boolean withParents);
        [OperationContract]
        IEnumerable<AttachmentInfoData> GetEmployeeAttachmentInfos(Int32 handle, Int32 employeeID);
        [OperationContract]
        IEnumerable<AttachmentInfoData> GetSessionAttachmentInfos(Int32 handle, Int32 sessionID);
        /// <summary>
        /// Returns the whole file as one byte array in one message, so the binding's message size
        /// limits cap the file size.
        /// </summary>
        [OperationContract]
        Byte[] GetFile(Int32 handle, Int32 fileID);
        /// <summary>
        /// The only operation that takes no handle.
        /// </summary>
        [OperationContract]
        Boolean IsAvailable();
        /// <summary>
        /// The file bytes travel in the same request as the metadata, so the binding's message size
        /// limits also apply to uploads.
        /// </summary>
        [OperationContract]
        Int32 AddAttachment(Int32 handle, AttachmentInfoData info, Byte[] fileData);
        [OperationContract]
        void DeleteAttachment(Int32 handle, Int32 attachmentID);
        [OperationContract]
        IEnumerable<AttachmentInfoData> GetVersions(Int32 handle, Int32 attachmentID);
        [OperationContract]
        void CheckoutAttachment(Int32 handle, Int32 attachmentID, Boolean undo);
    }
}
