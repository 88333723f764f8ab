/*
 * Command that applies edited attachment type data to the stored row and logs the type's values
 * before and after the edit. Execute serializes the old cached values before updating, saves,
 * clears the cache, and then serializes the edited data. Undo is not supported.
 */
using System.Linq;
using AttachmentsCore.Classes;
using AttachmentsInterface.DataContracts;
using XTCore;
using XTCore.Commands;
using DalteRen;
namespace AttachmentsCore.Commands
{
    public class AttachmentTypeEditCommand : ICommand
    {
        public static AttachmentTypeEditCommand Create(AttachmentsApp app, AttachmentsInterface.DataContracts.AttachmentTypeData data)
        {
            return new AttachmentTypeEditCommand(app, data); 
        }
        public AttachmentTypeEditCommand(AttachmentsApp app, AttachmentsInterface.DataContracts.AttachmentTypeData data)
        {
            _app = app;
            _type = data;
        }
        private AttachmentTypeData _type;
        private AttachmentsApp _app;

        public string Header
        {
   	        get 
	        { 
                return AttachmentStrings.Strings.Header_AttachmentTypeEdit;
	        }
        }

        public void Execute()
        {
            var ctx = XTDatabase.XTDatabase.GetContext();
            // Converts the incoming contract into an AttachmentType so its UpdateInDB can be used;
            // _type itself is not changed.
            var type = InterfaceTools.GetDownCastedClone(_type, typeof(AttachmentsInterface.DataContracts.AttachmentTypeData), typeof(AttachmentType)) as AttachmentType;
            // Must be read before RefreshCache, while the cache still holds the values from before
            // the edit.
            var oldTypeData = AttachmentType.GetTypes().SingleOrDefault(type2 => type2.AutoID == _type.AutoID);
            var undeletedXml = InterfaceTools.LogThis(oldTypeData, typeof(AttachmentsInterface.DataContracts.AttachmentTypeData));
            type.UpdateInDB(ctx);
            ctx.SaveChanges();
            // Cleared after saving so the next GetTypes reloads the edited values.
            AttachmentType.RefreshCache();
            var deletedXml = InterfaceTools.LogThis(_type, typeof(AttachmentsInterface.DataContracts.AttachmentTypeData));
            // Pre-edit XML is passed first and post-edit second, matching the delete command,
            // which also passes the data from before the action first.
            _app.XTApp.GetLog().AddLog((short)AttachmentsInterface.ActionID.ACTION_ATTACHMENTTYPEEDIT, "Edit Filetype : " + type.Title, Constants.DATATYPE_ATTACHMENTTYPE, type.AutoID, undeletedXml, deletedXml);
        }
        public short GetActionID()
        {
            return (short)AttachmentsInterface.ActionID.ACTION_ATTACHMENTTYPEEDIT;
        }

        public void Undo()
        {
            throw new System.NotSupportedException();
        }
    }
}
