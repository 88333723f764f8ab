using XTViewModel.VMCommand;

namespace AttachmentsViewModel.VMCommand
{
    /// <summary>
    /// Command that takes an attachment off the server.
    /// </summary>
    public class AttachmentDeleteCommandUI : UICommand
    {
        int _attachmentID;

        /// <summary>
        /// Creates a command with the associated attachment ID.
        /// </summary>
        /// <param name="attachmentID">The ID of the target attachment.</param>
        public AttachmentDeleteCommandUI(int attachmentID)
        {
            _attachmentID = attachmentID;
        }

        /// <summary>
        /// Deletion cannot be undone, so this ID is never passed to the server's undo.
        /// </summary>
        public short GetActionID() => 4804;

        /// <summary>
        /// Supplies an UI string for this command.
        /// </summary>
        public string GetHeader()
        {
            return AttachmentStrings.Strings.Caption_DeleteAttachment;
        }

        /// <summary>
        /// Tells the server to remove this attachment permanently.
        /// </summary>
        /// <returns>True</returns>
        public bool Execute(int contextHandle = 0)
        {
            // Removal is permanent; Undo returns false to tell callers there is nothing to
            // reverse.
            AttachmentsCurrentServer.Instance().Server
                .DeleteAttachment(_attachmentID);
            
            return true;
        }

        /// <summary>
        /// Indicates that this command has no executable undo command.
        /// </summary>
        /// <returns>Fail.</returns>
        public bool Undo(int contextHandle = 0)
        {
            // Returning false lets the command framework know it cannot undo this action.
            return false;
        }
    }
}
