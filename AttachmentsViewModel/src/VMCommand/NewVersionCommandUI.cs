using AttachmentsInterface.DataContracts;
using XTViewModel.VMCommand;

namespace AttachmentsViewModel.VMCommand
{
    /// <summary>
    /// A command that uploads a new version of an existing attachment, replacing the file.
    /// </summary>
    public class NewVersionCommandUI: UICommand
    {
        AttachmentInfoData _info;
        byte[] _fileData;

        /// <summary>
        /// Stores new version information for the command.
        /// </summary>
        /// <param name="data">New information for the current file attachment record, such as upload date.</param>
        /// <param name="fileData"></param>
        public NewVersionCommandUI(AttachmentInfoData data, byte[] fileData)
        {
            _info = data;
            _fileData = fileData;
        }

        /// <summary>
        /// This command has its own action ID, but it calls the same server add method as
        /// AttachmentAddCommandUI.
        /// </summary>
        public short GetActionID() => 4807;

        /// <summary>
        /// Indicates to the server that a new version is to be added.
        /// </summary>
        /// <returns>True.</returns>
        public bool Execute(int contextHandle = 0)
        {
            // The info is cloned, so changes made after construction do not reach the server.
            AttachmentsCurrentServer.Instance().Server
                .AddAttachment(_info.Clone(), _fileData);

            return true;
        }

        /// <summary>
        /// Indicates that this function has no executable undo command.
        /// </summary>
        /// <returns>Fail.</returns>
        public bool Undo(int contextHandle = 0)
        {
            // A new version cannot be undone; callers get false.
            return false;
        }

        /// <summary>
        /// Supplies an UI string for this function.
        /// </summary>
        public string GetHeader()
        {
            return AttachmentStrings.Strings.Caption_UploadNewVersion;
        }
    }
}
