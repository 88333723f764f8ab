/*
 * Command that deletes one attachment type by ID. It finds the type in the cache, removes its row,
 * saves, clears the cache, and logs the removed type as XML, with an empty string for the restored
 * side. Undo is not supported.
 */
using System.Linq;
using AttachmentsCore.Classes;
using XTModel;
using XTCore;
using XTCore.Commands;
using XTDatabase;
using DalteRen;
namespace AttachmentsCore.Commands
{
    public class AttachmentTypeDeleteCommand : ICommand
    {
        public static AttachmentTypeDeleteCommand Create(AttachmentsApp app, int typeID)
        {
            return new AttachmentTypeDeleteCommand(app, typeID); 
        }
        public AttachmentTypeDeleteCommand(AttachmentsApp app, int typeID)
        {
            _typeID = typeID;
            _app = app;
        }
        private int _typeID;
        private AttachmentsApp _app;

        public string Header
        {
   	        get 
	        { 
                return AttachmentStrings.Strings.Header_AttachmentTypeDelete;
	        }
        }

        public void Execute()
        {
            var ctx = XTDatabase.XTDatabase.GetContext();
            // Looked up before deletion because its Title and AutoID are still needed for the log
            // after the row is gone.
            var type = AttachmentType.GetTypes().SingleOrDefault(type2 => type2.AutoID == _typeID);
            type.DeleteInDB(ctx);
            ctx.SaveChanges();
            // Cleared after saving so later GetTypes calls reload without the deleted type.
            AttachmentType.RefreshCache();
            var deletedXml = InterfaceTools.LogThis(type, typeof(AttachmentsInterface.DataContracts.AttachmentTypeData));
            var undeletedXml = string.Empty;
            // The data from before the action is passed first and the data after it second; here
            // the second is empty.
            _app.XTApp.GetLog().AddLog((short)AttachmentsInterface.ActionID.ACTION_ATTACHMENTTYPEDELETE, "Delete Filetype : " + type.Title, Constants.DATATYPE_ATTACHMENTTYPE, type.AutoID, deletedXml, undeletedXml);
        }
        public short GetActionID()
        {
            return (short)AttachmentsInterface.ActionID.ACTION_ATTACHMENTTYPEDELETE;
        }

        public void Undo()
        {
            throw new System.NotSupportedException();
        }
    }
}
