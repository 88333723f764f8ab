using CurrentBackend;
using XTViewModel.VMCommand;

namespace AttachmentsViewModel.VMCommand
{
    /// <summary>
    /// A command that deletes an attachment type based on the given target id.
    /// </summary>
    public class AttachmentTypeDeleteCommandUI: UICommand
    {
        int _typeId;

        /// <summary>
        /// Creates a command, storing the ID of the target type.
        /// </summary>
        /// <param name="typeID">The ID of the target type.</param>
        public AttachmentTypeDeleteCommandUI(int typeID)
        {
            _typeId = typeID;
        }

        public short GetActionID() => 4802;

        /// <summary>
        /// Tells the server to take the given attachment type off the system,
        /// then refreshes its local type store, UI wrapper side.
        /// </summary>
        /// <returns>True.</returns>
        public bool Execute(int contextHandle = 0)
        {
            AttachmentsCurrentServer.Instance().Server.DeleteAttachmentType(_typeId);
            // The cached type list must be cleared after a delete, or lookups such as
            // DeductFileType keep matching the removed type.
            VMAttTools.Default.Refresh();

            return true;
        }

        /// <summary>
        /// Indicates to the server that the deletion is to be undone.
        /// </summary>
        /// <returns>True.</returns>
        public bool Undo(int contextHandle = 0)
        {
            CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            // Restoring the type on the server makes the cache stale again, so it is cleared here
            // too.
            VMAttTools.Default.Refresh();

            return true;
        }

        /// <summary>
        /// Supplies an UI string for this command.
        /// </summary>
        public string GetHeader()
        {
            return AttachmentStrings.Strings.Header_AttachmentTypeDelete;
        }
    }
}
