/*
 * Deletes an attachment with all its versions and their file rows after checking edit rights on
 * the newest version. Before deleting, it reads each version's file bytes into _fileData, keyed by
 * version number, and logs the attachment's state. Undo is not supported.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security;
using AttachmentsCore.Classes;
using AttachmentsDB;
using XTCore.Commands;
using DalteRen;
using XTModel;
using Entities = XTModel.Entities;

namespace AttachmentsCore.Commands
{
    public class AttachmentDeleteCommand : ICommand
    {
        private const short LogActionAttachmentDelete = 4804;

        private AttachmentsApp _app;
        private int _attachmentID;

        private List<AttachmentInfo> _versions;
        private Dictionary<int, byte[]> _fileData;

        public string Header
        {
            get { return AttachmentStrings.Strings.Caption_DeleteAttachment; }
        }

        public static AttachmentDeleteCommand Create(AttachmentsApp app, int attachmentID)
        {
            return new AttachmentDeleteCommand(app, attachmentID);
        }

        public AttachmentDeleteCommand(AttachmentsApp app, int attachmentID)
        {
            _app = app;
            _attachmentID = attachmentID;
        }

        public void Execute() {
            Entities context = XTDatabase.XTDatabase.GetContext();
            AttachmentsDB.Entities attContext = AttachmentsDatabase.GetContext();


            // All versions share _attachmentID; the one flagged newest is used for the rights
            // check and the log entry.
            _versions = _app.GetAttachmentVersions(_attachmentID).ToList();
            var actualAtt = _versions.SingleOrDefault(att => att.IsNewest);
            _fileData = new Dictionary<int, byte[]>();
            string dataStrBefore = actualAtt.LogThis(typeof(AttachmentsInterface.DataContracts.AttachmentInfoData));
            if(actualAtt == null)
                throw new ApplicationException("No actual element found for attachmentid " + _attachmentID);
            if (!_app.CanEdit(actualAtt, context))
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            foreach(var att in _versions)
                _fileData.Add(att.VersionNr, _app.GetFile(att.FileID));

            try
            {
                // Rows are reloaded from the context so that tracked entities can be removed; a
                // version whose file row is missing is still deleted.
                foreach (var dbAtt in context.ATTACHMENT.Where(att => att.AUTOID == _attachmentID).ToList())
                {
                    if (attContext.FILES.Any(f => f.AUTOID == dbAtt.FILEID))
                    {
                        // Attaching a stub that carries only the key lets the file row be deleted
                        // without loading its data.
                        FILES file = new FILES() { AUTOID = dbAtt.FILEID };
                        attContext.FILES.Attach(file);
                        attContext.FILES.Remove(file);
                    }
                    context.ATTACHMENT.Remove(dbAtt);
                }
                // The two contexts save separately: file rows first, then attachment rows.
                attContext.SaveChanges();
                context.SaveChanges();
                string dataStrAfter = string.Empty;
                _app.XTApp.GetLog().AddLog(LogActionAttachmentDelete, "Delete Attachment: " + actualAtt.FileName, XTCore.Constants.DATATYPE_ATTACHMENT, _attachmentID, dataStrBefore, dataStrAfter);
            }
            catch (Exception ex) {
                _app.XTApp.GetLog().AddLog(LogActionAttachmentDelete, "Exception deleting Attachment: " + ex.ToString(), XTCore.Constants.DATATYPE_ATTACHMENT, _attachmentID, "", "");
                throw;

            }
        }

        public short GetActionID()
        {
            return LogActionAttachmentDelete;
        }

        public void Undo()
        {
            throw new NotSupportedException();
        }
    }
}
