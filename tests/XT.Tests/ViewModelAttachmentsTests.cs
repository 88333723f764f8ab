/*
 * Runs attachment and attachment-type commands through UIApplication.ExecuteCommand, as the
 * attachments control does, and checks the result on the attachments server and in the type list
 * of VMAttTools. Both are static singletons that ViewModelFixture.Start resets and logs in for, so
 * the tests share that state and use the injected fixture only to have it built. Undo goes through
 * ViewModelFixture.Undo, which undoes the last command on the stack of UIApplication and returns
 * that call's result.
 */
using System;
using System.Linq;
using System.Text;
using AttachmentsInterface;
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using DalteRen.Enums;
using XTViewModel;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// View models: attachments and attachment types as the attachments control runs them; the attachments
    /// connector takes its session from the view models' backend by itself
    /// </summary>
    public class ViewModelAttachmentsTests : IClassFixture<ViewModelAttachmentsFixture>
    {
        public ViewModelAttachmentsTests(ViewModelAttachmentsFixture core)
        {
        }

        /// <summary>
        /// Fetched through Instance() on each use rather than cached in a field.
        /// </summary>
        private static IAttachments Server => AttachmentsCurrentServer.Instance().Server;

        [Fact]
        public void AttachmentIsAddedCheckedOutDeletedAndAnAddUndone()
        {
            UINode node = ViewModelFixture.Create(null, "Attached");
            // DataID is the node's package AutoID, so GetNodeAttachmentInfos for that package
            // lists it; EmployeeID is the user the fixture logged in.
            var info = new AttachmentInfoData { DataType = DataType.Package, DataID = node.Package.AutoID, VersionNr = 1, IsNewest = true, FileName = "notes.txt", EmployeeID = VMTools.Default.UserID, StorageTime = DateTime.UtcNow };
            UIApplication.ExecuteCommand(new AttachmentAddCommandUI(info, Encoding.UTF8.GetBytes("first")));
            var stored = Server.GetNodeAttachmentInfos(node.Package.AutoID, false).Single();
            Assert.Equal("first", Encoding.UTF8.GetString(Server.GetFile(stored.FileID)));

            // Checking out records the logged-in user as CheckoutEmployeeID; the undo after it
            // sets that back to 0.
            UIApplication.ExecuteCommand(new AttachmentCheckoutCommandUI(stored.AutoID, false));
            Assert.Equal(VMTools.Default.UserID, Server.GetNodeAttachmentInfos(node.Package.AutoID, false).Single().CheckoutEmployeeID);
            Assert.Equal(4808, ViewModelFixture.Undo());
            Assert.Equal(0, Server.GetNodeAttachmentInfos(node.Package.AutoID, false).Single().CheckoutEmployeeID);

            UIApplication.ExecuteCommand(new AttachmentDeleteCommandUI(stored.AutoID));
            Assert.Empty(Server.GetNodeAttachmentInfos(node.Package.AutoID, false));
            Assert.Equal(-2, ViewModelFixture.Undo());

            // The first add is still on the stack; clearing it makes the next Undo reverse the
            // second add, which leaves the package with no attachment.
            ViewModelFixture.ClearUndoStack();
            UIApplication.ExecuteCommand(new AttachmentAddCommandUI(info, new byte[] { 1, 2, 3 }));
            Assert.Single(Server.GetNodeAttachmentInfos(node.Package.AutoID, false));
            Assert.Equal(4803, ViewModelFixture.Undo());
            Assert.Empty(Server.GetNodeAttachmentInfos(node.Package.AutoID, false));
        }

        [Fact]
        public void AttachmentTypesAreListedCreatedEditedAndDeleted()
        {
            var type = new UIAttachmentType { Title = "Drawing", Description = "CAD drawings", Suffixes = "dwg", Memo = "" };
            // AddSuffix appends to the existing dwg, and SuffixList gives the entries in that
            // order.
            type.AddSuffix("dxf");
            UIApplication.ExecuteCommand(new AttachmentTypeCreateCommandUI(type));
            Assert.Equal(new[] { "dwg", "dxf" }, VMAttTools.Default.AttachmentTypes.Single(t => t.AutoID == type.AutoID).SuffixList);

            type.RemoveSuffix("dxf");
            UIApplication.ExecuteCommand(new AttachmentTypeEditCommandUI(type));
            Assert.Equal("dwg", VMAttTools.Default.AttachmentTypes.Single(t => t.AutoID == type.AutoID).Suffixes);

            UIApplication.ExecuteCommand(new AttachmentTypeDeleteCommandUI(type.AutoID));
            Assert.DoesNotContain(VMAttTools.Default.AttachmentTypes, t => t.AutoID == type.AutoID);
        }

        [Fact]
        public void RemovingASuffixKeepsEntriesThatContainIt()
        {
            // Suffixes holds entries separated by '|'; RemoveSuffix drops the whole entry df and
            // leaves pdf, which contains df, untouched.
            var type = new UIAttachmentType { Suffixes = "pdf|df" };
            type.RemoveSuffix("df");
            Assert.Equal("pdf", type.Suffixes);
        }
    }
}
