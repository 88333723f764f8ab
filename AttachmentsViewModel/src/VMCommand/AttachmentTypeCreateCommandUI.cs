/*
 * Creates an attachment type through the attachments server as an undoable UI command. Execute
 * sends a clone of the wrapped UIAttachmentType to AddAttachmentType, writes the returned id back
 * into that same instance's AutoID, and refreshes VMAttTools.Default. Undo asks CurrentServer to
 * undo the last command under this command's action id, then refreshes.
 */
using AttachmentsViewModel.ViewModel;
using AttachmentsWcfConnector;
using CurrentBackend;
using XTViewModel.VMCommand;
using AttachmentsInterface;

namespace AttachmentsViewModel.VMCommand
{
    public class AttachmentTypeCreateCommandUI : UICommand
    {
        UIAttachmentType _data;

        public AttachmentTypeCreateCommandUI(UIAttachmentType fileType)
        {
            _data = fileType;
        }

        public bool Execute(int contextHandle = 0)
        {
            // The clone, not _data itself, is passed, and the returned integer becomes AutoID on
            // the caller's shared instance.
            int i = AttachmentsCurrentServer.Instance().Server.AddAttachmentType(_data.Clone());
            _data.AutoID = i;
            VMAttTools.Default.Refresh();
            return true;
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_ATTACHMENTTYPECREATE;
        }

        public string GetHeader()
        {
            return AttachmentStrings.Strings.Header_AttachmentTypeCreate;
        }

        public bool Undo(int contextHandle = 0)
        {
            // Nothing identifies the created type here; only the action id is passed.
            CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            VMAttTools.Default.Refresh();
            return true;
        }
    }

}
