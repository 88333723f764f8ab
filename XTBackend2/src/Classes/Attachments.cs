/*
 * Extends AttachmentList with the owner the attachments belong to, a parent ID and a DataType.
 * AddAttachment uploads a file with AttachmentAddCommandUI and appends a wrapper built from the
 * same data. Refresh reloads the whole list from the server for Session or Package owners. The
 * public constructor and the data-only constructor leave the owner fields at their defaults.
 */
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen;
using DalteRen.Enums;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("C4FB1873-5AA3-4B1F-AF42-8EF654654850")]
    [ComVisible(true)]
    public class Attachments:AttachmentList,Interfaces.IAttachments
    {
        /// <summary>
        /// Left at the enum default unless the owner constructor is used.
        /// </summary>
        private DataType _dataType;
        private int _parentId;

        public Attachments():this((IEnumerable<UIAttachmentInfo>)null){ }
        
        internal Attachments(IEnumerable<UIAttachmentInfo> data = null)
        :base(data)
        {
        }

        internal Attachments(int parentId, DataType dataType, IEnumerable<UIAttachmentInfo> data = null)
        :this(data)
        {
            _dataType = dataType;
            _parentId = parentId;
        }

        public ErrInfo AddAttachment(string filePath, string fileName, AttachmentType attachmentType, string remark, string memo, string versionMemo)
        {
            // A missing file returns an error ErrInfo without adding anything.
            if (System.IO.File.Exists(filePath))
            {
                // A new attachment starts at version 1, marked newest. A null attachmentType gives
                // FileTypeId 0.
                var newAttachmentData = new AttachmentInfoData()
                {
                    DataType = this._dataType,
                    DataID = _parentId,
                    FileName = fileName,
                    FileTypeId = attachmentType?.GetID() ?? 0,
                    LocalFilePath = filePath,
                    Remark = remark,
                    Memo = memo,
                    VersionComment = versionMemo,
                    VersionNr = 1,
                    IsNewest = true
                };

                try
                {
                 // The whole file is read into memory. A failing read or command returns before
                 // anything is added to the local list.
                 byte[] file = System.IO.File.ReadAllBytes(filePath);
                     UIApplication.ExecuteCommand(new AttachmentAddCommandUI(newAttachmentData, file));



                }
                catch (Exception ex)
                {
                    return BackendTools.AssignExceptionToErrInfo(ex);
                }
                // The wrapper is built from the request data, not from anything the command
                // returns; Refresh loads the server's values.
                _attachments.Add(new Attachment(UIAttachmentInfo.GetForData(newAttachmentData)));
            }
            else
            {
                // A missing file becomes an ErrInfo built from a FileNotFoundException, with the
                // default error number.
                return BackendTools.AssignExceptionToErrInfo(new System.IO.FileNotFoundException("File not found.", filePath));
            }
            return new ErrInfo();


        }


        public void Refresh()
        {
            // Refresh replaces the list object, so wrappers that callers already hold are no
            // longer part of it. Other DataType values leave the list unchanged, and server
            // exceptions reach the caller because there is no try.
            switch (_dataType)
            {
                case DataType.Session:
                    _attachments = AttachmentsCurrentServer.Instance(0).Server.GetSessionAttachmentInfos(_parentId).Select(aid=>UIAttachmentInfo.GetForData(aid)).Select(uia=>new Attachment(uia)).ToList();
                    break;
                case DataType.Package:
                    _attachments = AttachmentsCurrentServer.Instance(0).Server.GetNodeAttachmentInfos(_parentId, false).Select(aid => UIAttachmentInfo.GetForData(aid)).Select(uia => new Attachment(uia)).ToList();
                    break;
                default: break;
            }
        }
    }
}
