/*
 * Creates a new attachment type from the caller's AttachmentTypeData, copies the generated AutoID
 * back into that data and writes a change log entry. Undo is not supported.
 */
using System;
using AttachmentsCore.Classes;
using XTCore.Commands;
using DalteRen;
using DalteRen.DataContracts;
using XTModel;

namespace AttachmentsCore.Commands {
    public class AttachmentTypeCreateCommand : ICommand {

        /// <summary>
        /// Log action code used by both the log entry and GetActionID.
        /// </summary>
        private const short LogActionAttachmentTypeAdd = 4800;

        private AttachmentsInterface.DataContracts.AttachmentTypeData _type;
        private AttachmentsApp _attapp;

        public static AttachmentTypeCreateCommand Create(AttachmentsApp app, AttachmentsInterface.DataContracts.AttachmentTypeData data) {
            return new AttachmentTypeCreateCommand(app, data);
        }

        public AttachmentTypeCreateCommand(AttachmentsApp app, AttachmentsInterface.DataContracts.AttachmentTypeData data) {
            _attapp = app;
            _type = data;
        }

        public string Header {
            get { return AttachmentStrings.Strings.Header_AttachmentTypeCreate; }
        }

        /// <summary>
        /// The log entry has no before state, since the type did not exist yet. The after state is
        /// taken from _type once it carries the new ID.
        /// </summary>
        public void Execute() {
            string dataBefore = null;
            Entities context = XTDatabase.XTDatabase.GetContext();

            AttachmentType type = 
                _type.GetDownCastedClone(typeof(AttachmentsInterface.DataContracts.AttachmentTypeData), typeof(AttachmentType))
                as AttachmentType;
            type.InsertIntoDB(context);
            _type.AutoID = type.AutoID;
            string dataStrAfter = _type.LogThis(typeof(AttachmentsInterface.DataContracts.AttachmentTypeData));

            _attapp.XTApp.GetLog().AddLog(LogActionAttachmentTypeAdd, "Add new Filetype : " + _type.Title, XTCore.Constants.DATATYPE_ATTACHMENTTYPE, _type.AutoID, dataBefore, dataStrAfter);
        }

        public short GetActionID() {
            return LogActionAttachmentTypeAdd;
        }

        public void Undo() {
            throw new NotSupportedException();
        }
    }
}
