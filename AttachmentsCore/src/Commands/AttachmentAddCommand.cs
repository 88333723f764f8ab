/*
 * Stores a new attachment, or a new version of one, in two steps: the compressed file bytes go
 * into a FILES row of the attachments database, then an ATTACHMENT row in the main context refers
 * to it by FILEID. If the second step fails, the file row is removed again. Undo reverses both
 * rows. The caller's AttachmentInfoData receives the new AutoID and FileID.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security;
using System.Security.Authentication.ExtendedProtection;
using System.Windows;
using AttachmentsCore.Classes;
using AttachmentsDB;
using AttachmentsInterface.DataContracts;
using XTCore.Commands;
using DalteRen;
using XTModel;
using Entities = XTModel.Entities;

namespace AttachmentsCore.Commands
{
    public class AttachmentAddCommand : ICommand
    {
        /// <summary>
        /// Log action codes: the final entry uses the Add code for versions above 1 and the New
        /// code for a first version, and every error entry uses the Add code.
        /// </summary>
        private const short LogActionAttachmentAdd = 4803;
        private const short LogActionAttachmentNew = 4807;

        private AttachmentInfoData _info;
        private AttachmentsApp _app;
        public int AttachmentID { get; set; }
        private byte[] _fileData;

        public string Header {
            get {
                return AttachmentStrings.Strings.Caption_AddAttachment;
            }
        }

        public static AttachmentAddCommand Create(AttachmentsApp app, AttachmentInfoData info, byte[] fileData)
        {
            return new AttachmentAddCommand(app, info, fileData);
        }

        public AttachmentAddCommand(AttachmentsApp app, AttachmentInfoData info, byte[] fileData)
        {
            _info = info;
            _fileData = fileData;
            _app = app;
        }

        public void Execute() {
            string dataStrBefore = String.Empty;
            var context = XTDatabase.XTDatabase.GetContext();
            AttachmentsDB.Entities attContext = AttachmentsDatabase.GetContext();

            if (!_app.CanEdit(_info, context))
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            // InsertIntoDB and the version checks work on this AttachmentInfo; _info only receives
            // the resulting IDs afterwards.
            AttachmentInfo info = _info.GetDownCastedClone(typeof(AttachmentInfoData), typeof(AttachmentInfo)) as AttachmentInfo;

            // Version 1 is a new attachment. A higher number adds to an existing one; for example,
            // saving version 3 requires the stored newest row to be version 2.
            if(info.VersionNr>1)
            {
                ATTACHMENT old = context.ATTACHMENT.SingleOrDefault(att => att.AUTOID == info.AutoID && att.ISNEWEST=="Y");
                dataStrBefore = new AttachmentInfo(old).LogThis(typeof (AttachmentInfoData));

                if (old.VERSIONNR != (info.VersionNr - 1))
                    throw new ApplicationException(
                        "File version of new attachment wrong. Registered Version: " + old.VERSIONNR +
                        " - new Version: " + info.VersionNr);
                // A checkout by the login user is cleared as part of the save; a checkout by
                // anyone else stops it.
                if (old.CHECKOUTEMPID > 0)
                {
                    if (old.CHECKOUTEMPID != _app.XTApp.LoginUser.AutoID)
                        throw new ApplicationException("Attachment is checked out by another user");
                    old.CHECKOUTEMPID = null;
                }
                // This flag is only written by the context.SaveChanges call below, so a failure in
                // the file step leaves it unsaved here.
                old.ISNEWEST = "N";
            }


            // The file row is saved first because its generated AUTOID becomes the attachment
            // row's FILEID.
            FILES file = new FILES();

            byte[] compressedData;
            try
            {
                AttachmentsApp.CompressData(_fileData, out compressedData);
                file.FILEDATA = compressedData;
                file.FILENAME = _info.FileName;
                attContext.FILES.Add(file);
                attContext.SaveChanges();
            } catch (Exception ex)
            {
                _app.XTApp.GetLog().AddLog(LogActionAttachmentAdd, "Exception adding Attachment File: " + ex.ToString(), XTCore.Constants.DATATYPE_ATTACHMENT, _info.AutoID, "", "");
                throw;
            }
            

            try {
                ATTACHMENT att = new ATTACHMENT();

                att.FILEID = Convert.ToInt32(file.AUTOID);
                info.FileID = Convert.ToInt32(file.AUTOID);

                // Drops the sub-second part, so 10:15:30.7 becomes 10:15:30; the equality lookup
                // on STORAGETIME below compares against this whole-second value.
                info.StorageTime = info.StorageTime.AddTicks(-(info.StorageTime.Ticks % TimeSpan.TicksPerSecond));

                att = info.InsertIntoDB(context);
                
                context.SaveChanges();
                // When InsertIntoDB left AutoID at 0, the new row is found again by file ID and
                // storage time.
                if (info.AutoID == 0) {
                    att = context.ATTACHMENT.SingleOrDefault(att2 => att2.FILEID == info.FileID && att2.STORAGETIME.Value == info.StorageTime);
                }
                _info.AutoID = info.AutoID = AttachmentID = att.AUTOID;
                _info.FileID = info.FileID;
            } catch (Exception ex) {
                // Removes the file row that was already saved; a failure here is ignored so that
                // the original exception is the one rethrown.
                try {
                    attContext.FILES.Remove(file);
                    attContext.SaveChanges();
                } catch (Exception)
                { }
                _app.XTApp.GetLog().AddLog(LogActionAttachmentAdd, "Exception adding/updating Attachment Info: " + ex.ToString(), XTCore.Constants.DATATYPE_ATTACHMENT, _info.AutoID, "", "");
                throw;
            }
            // Logged after both saves, with the previous newest version as the before state; for
            // version 1 that state stays empty.
            string dataStrAfter = _info.LogThis(typeof(AttachmentInfoData));
            _app.XTApp.GetLog().AddLog(info.VersionNr>1?LogActionAttachmentAdd:LogActionAttachmentNew, "Adding/Updating Attachment : " + _info.FileName, XTCore.Constants.DATATYPE_ATTACHMENT, _info.AutoID, dataStrBefore, dataStrAfter);
        }

        public short GetActionID()
        {
            return LogActionAttachmentAdd;
        }

        /// <summary>
        /// Uses the AutoID, VersionNr and FileID that Execute wrote into _info. The created row is
        /// deleted, the previous version is flagged newest again and those changes are saved, and
        /// only then is the file row deleted.
        /// </summary>
        public void Undo() {
            Entities context = XTDatabase.XTDatabase.GetContext();
            AttachmentsDB.Entities attContext = AttachmentsDatabase.GetContext();

            try
            {
                ATTACHMENT att = context.ATTACHMENT.Find(_info.AutoID, _info.VersionNr);
                context.ATTACHMENT.Remove(att);
                if (_info.VersionNr > 1)
                    context.ATTACHMENT.Find(_info.AutoID, (short)(_info.VersionNr - 1)).ISNEWEST = "Y";
                context.SaveChanges();

                FILES file = attContext.FILES.Find((long)_info.FileID);
                attContext.FILES.Remove(file);
                attContext.SaveChanges();
            } catch (Exception ex)
            {
                _app.XTApp.GetLog().AddLog(LogActionAttachmentAdd, "Exception adding Attachment: " + ex.ToString(), XTCore.Constants.DATATYPE_ATTACHMENT, _info.AutoID, "", "");
                throw;
            }

            context.SaveChanges();
        }
    }
}
