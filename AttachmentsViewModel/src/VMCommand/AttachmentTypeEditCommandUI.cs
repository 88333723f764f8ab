/*
 * Edits an existing attachment type as an undoable UI command. Execute sends a clone of the
 * wrapped UIAttachmentType to EditAttachmentType and refreshes VMAttTools.Default. Undo asks
 * CurrentServer to undo the last command under the edit action id, then refreshes. Both methods
 * return true in every case.
 */
using AttachmentsInterface;
using AttachmentsViewModel.ViewModel;
using AttachmentsWcfConnector;
using CurrentBackend;
using XTViewModel.VMCommand;

namespace AttachmentsViewModel.VMCommand
{
    public class AttachmentTypeEditCommandUI : UICommand
    {
        UIAttachmentType _data;
        public AttachmentTypeEditCommandUI(UIAttachmentType fileType)
        {
            _data = fileType;

        }

        public bool Execute(int contextHandle = 0)
        {
            // Nothing is read back, so _data keeps whatever AutoID it already had.
            AttachmentsCurrentServer.Instance().Server.EditAttachmentType(_data.Clone());
            VMAttTools.Default.Refresh();
            return true;

        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_ATTACHMENTTYPEEDIT;

        }

        public string GetHeader()
        {
            return AttachmentStrings.Strings.Header_AttachmentTypeEdit;
        }

        public bool Undo(int contextHandle = 0)
        {
            // Only the action id is sent, not the edited data.
            CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            VMAttTools.Default.Refresh();
            return true;
        }
    }
}
