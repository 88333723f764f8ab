/*
 * Client-side attachment operations: managing attachment types, listing attachment records by
 * node, employee or session, fetching and adding file bytes, versions and checkout. It carries the
 * same operations as IAttachmentService without the handle parameter, and adds SetSessionData,
 * which takes session state as a plain Object.
 */
using System;
using System.Collections.Generic;
using DalteRen;
using System.ServiceModel;
using AttachmentsInterface.DataContracts;
using AttachmentsInterface.WcfIntefaces;

namespace AttachmentsInterface
{
    public interface IAttachments
    {
        void SetSessionData(Object sessionData);

        IEnumerable<AttachmentTypeData> GetAttachmentTypes();
        Int32 AddAttachmentType(AttachmentTypeData attachmentType);
        void EditAttachmentType(AttachmentTypeData attachmentType);
        void DeleteAttachmentType(Int32 attachmentTypeId);

        /// <summary>
        /// The Boolean is passed through unchanged to the service operation of the same name.
        /// </summary>
        IEnumerable<AttachmentInfoData> GetNodeAttachmentInfos(Int32 nodeID, Boolean withParents);
        IEnumerable<AttachmentInfoData> GetEmployeeAttachmentInfos(Int32 employeeID);
        IEnumerable<AttachmentInfoData> GetSessionAttachmentInfos(Int32 sessionID);
        Boolean IsAvailable();
        /// <summary>
        /// Takes a file ID, not an attachment ID.
        /// </summary>
        Byte[] GetFile(Int32 fileID);
        /// <summary>
        /// Sends the metadata and the complete file content together and returns an Int32.
        /// </summary>
        Int32 AddAttachment(AttachmentInfoData info, Byte[] fileData);
        void DeleteAttachment(Int32 attachmentID);
        IEnumerable<AttachmentInfoData> GetVersions(Int32 attachmentID);
        void CheckoutAttachment(Int32 attachmentID, Boolean undo);
    }
}
