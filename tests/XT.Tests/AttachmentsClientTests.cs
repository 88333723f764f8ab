/*
 * Goes through the attachment round trip of the attachments tab, using AttachmentHelper's file
 * routines and UI commands run through UIApplication, and checks each result directly on the
 * attachments server. A file in the temp folder is read into bytes and added. It is then checked
 * out to a temp copy, changed, stored as version 2 and released. The fixture provides the
 * view-model session, and nodes come from ViewModelFixture.Create.
 */
using System.IO;
using System.Linq;
using AttachmentsClient.Helper;
using AttachmentsInterface;
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using DalteRen.Enums;
using XTViewModel;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Attachments as the attachments tab handles them (AttachmentHelper without its file dialogs): a file is added, checked
    /// out into the temporary folder, edited there and stored back as the next version
    /// </summary>
    public class AttachmentsClientTests : IClassFixture<ViewModelAttachmentsFixture>
    {
        public AttachmentsClientTests(ViewModelAttachmentsFixture core)
        {
        }

        /// <summary>
        /// Taken from the connector instance on every access, so the checks read the server rather
        /// than any view-model state.
        /// </summary>
        private static IAttachments Server => AttachmentsCurrentServer.Instance().Server;

        [Fact]
        public void FileIsUploadedCheckedOutToTheTempFolderAndStoredBackAsNextVersion()
        {
            UINode node = ViewModelFixture.Create(null, "Helper");
            // The name includes the node's ID, which keeps it apart from files left by other
            // nodes.
            string picked = Path.Combine(Path.GetTempPath(), "xt-helper-" + node.Package.AutoID + ".txt");
            File.WriteAllText(picked, "first");
            var added = new UIAttachmentInfo { DataType = DataType.Package, DataID = node.Package.AutoID, VersionNr = 1, IsNewest = true };
            byte[] data = null;
            // ReadFile fills the info's name, size and employee from the file. "first" is 5 bytes,
            // so the size is 5L.
            Assert.True(AttachmentHelper.ReadFile(added, picked, ref data));
            Assert.Equal(new object[] { Path.GetFileName(picked), 5L, VMTools.Default.UserID }, new object[] { added.FileName, added.FileSize, added.EmployeeID });
            UIApplication.ExecuteCommand(new AttachmentAddCommandUI(added, data));
            File.Delete(picked);

            // Single: the node has exactly one attachment record.
            var info = UIAttachmentInfo.GetForData(Server.GetNodeAttachmentInfos(node.Package.AutoID, false).Single());
            string copy = AttachmentHelper.GetTempFilePath(info);
            // Writes the stored bytes to the temp path that GetTempFilePath returns for this info.
            AttachmentHelper.SaveFile(info, copy);
            UIApplication.ExecuteCommand(new AttachmentCheckoutCommandUI(info.AutoID, false));
            Assert.Equal("first", File.ReadAllText(copy));

            File.WriteAllText(copy, "second");
            Assert.True(AttachmentHelper.ReadFile(info, copy, ref data));
            // The version number is raised on the info before NewVersionCommandUI stores the
            // changed bytes.
            info.VersionNr += 1;
            UIApplication.ExecuteCommand(new NewVersionCommandUI(info, data));
            // Passing true releases the checkout, so CheckoutEmployeeID becomes 0.
            UIApplication.ExecuteCommand(new AttachmentCheckoutCommandUI(info.AutoID, true));
            AttachmentHelper.DeleteFile(copy);
            Assert.False(File.Exists(copy));

            // There is still only one record, now at version 2 and not checked out.
            var newest = UIAttachmentInfo.GetForData(Server.GetNodeAttachmentInfos(node.Package.AutoID, false).Single());
            Assert.Equal(new[] { 2, 0 }, new[] { (int)newest.VersionNr, newest.CheckoutEmployeeID });
            AttachmentHelper.SaveFile(newest, copy);
            Assert.Equal("second", File.ReadAllText(copy));
            File.Delete(copy);
        }

        [Fact]
        public void MissingFileIsNotRead()
        {
            byte[] data = null;
            // A path that does not exist makes ReadFile return false and leaves data null.
            Assert.False(AttachmentHelper.ReadFile(new UIAttachmentInfo(), Path.Combine(Path.GetTempPath(), "xt-helper-missing.txt"), ref data));
            Assert.Null(data);
        }
    }
}
