using CurrentBackend;
using XTViewModel.VMCommand;
using AttachmentsInterface;

namespace AttachmentsViewModel.VMCommand
{
    /// <summary>
    /// Command that toggles checkout status for an attachment.
    /// </summary>
    public class AttachmentCheckoutCommandUI: UICommand
    {
        bool _undo;
        int _attachmentID;

        /// <summary>
        /// Creates a new checkout command for the given attachment. Use undo to reverse the process.
        /// </summary>
        /// <param name="attachmentID">The ID of the target attachment.</param>
        /// <param name="undo">Check out or check in. Set to true to check in.</param>
        public AttachmentCheckoutCommandUI(int attachmentID, bool undo)
        {
            _undo = undo;
            _attachmentID = attachmentID;
        }

        public short GetActionID()
        {
            // Check-in and check-out use separate IDs so the server undoes the correct direction.
            if (_undo)
                return (short)ActionID.ACTION_ATTACHMENTCANCELEDIT;

            return (short)ActionID.ACTION_ATTACHMENTCHECKOUT;
        }

        /// <summary>
        /// Supplies an UI string for an appropriately undoable/executable command.
        /// </summary>
        public string GetHeader() 
        {
            if (_undo)
                return AttachmentStrings.Strings.Caption_CancelEdit;

            // The checkout direction reuses the add-attachment caption.
            return AttachmentStrings.Strings.Caption_AddAttachment;
        }

        /// <summary>
        /// Indicates to the server that an attachment needs to be checked out / in.
        /// </summary>
        /// <returns>True.</returns>
        public bool Execute(int contextHandle = 0)
        {
            // The same flag picks the direction here: false checks out and true checks in.
            AttachmentsCurrentServer.Instance().Server.CheckoutAttachment(_attachmentID, _undo);
            return true;
        }

        /// <summary>
        /// Indicates to the server that an attachment needs to be checked in / out.
        /// </summary>
        /// <returns>True.</returns>
        public bool Undo(int contextHandle = 0)
        {
            // Undo goes through a different server holder than Execute, so the reversal only
            // applies if both use the same backend.
            CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            return true;
        }
    }
}
