using AttachmentsInterface.DataContracts;
using CurrentBackend;
using XTViewModel.VMCommand;

namespace AttachmentsViewModel.VMCommand
{
    /// <summary>
    /// Command that adds a new attachment to the server and saves its associated file.
    /// </summary>
    public class AttachmentAddCommandUI : UICommand
    {
        AttachmentInfoData _info;
        byte[] _fileData;

        /// <summary>
        /// Creates a command, saving its information and content.
        /// </summary>
        /// <param name="data">Information about the attachment to add.</param>
        /// <param name="fileData">The file to save. Pass null to only add an entry.</param>
        public AttachmentAddCommandUI(AttachmentInfoData data, byte[] fileData)
        {
            _info = data;
            _fileData = fileData;
        }

        
        /// <summary>
        /// The server's undo uses this ID to match the last command of this kind.
        /// </summary>
        public short GetActionID() => 4803;

        /// <summary>
        /// Indicates to the server that an attachment is to be added
        /// and supplies a copy of the required information.
        /// </summary>
        /// <returns>True.</returns>
        public bool Execute(int contextHandle = 0)
        {
            // A clone is sent so that later edits to the stored info do not change what the server
            // received, and Execute can be repeated with the same data.
            AttachmentsCurrentServer.Instance().Server
                .AddAttachment(_info.Clone(), _fileData);

            return true;
        }

        /// <summary>
        /// Indicates to the server that the addition is to be undone.
        /// </summary>
        /// <returns>True.</returns>
        public bool Undo(int contextHandle = 0)
        {
            // Undo goes through a different server holder than Execute, so both must point at the
            // same backend for the undo to apply.
            CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            return true;
        }

        /// <summary>
        /// Supplies the command header associated with this command.
        /// </summary>
        public string GetHeader()
        {
            return AttachmentStrings.Strings.Caption_AddAttachment;
        }
    }
}
