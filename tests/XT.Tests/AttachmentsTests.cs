/*
 * Tests the attachment store through AttachmentsCoreClient, on a fixture that adds a separate file
 * database to the main one. Each test logs in, gives the session's application to the attachments
 * client and keeps the login user's ID as the owner of new attachments. An attachment is tied to a
 * package, session or employee through DataType and DataID. Later versions keep the attachment's
 * AutoID, and the bytes of a version are fetched by its FileID.
 */
using System;
using System.Linq;
using System.Text;
using AttachmentsCoreConnector;
using AttachmentsInterface.DataContracts;
using DalteRen.Enums;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The main database and a fresh attachments file database, set where the file store reads its connection
    /// </summary>
    public class AttachmentsFixture : CoreFixture
    {
        public AttachmentsFixture()
        {
            // Creates the files database from its SQL script and initialises the attachments
            // database with the resulting connection string before any test runs.
            AttachmentsDB.AttachmentsDatabase.Init(TestDatabase.EntityString("AttachmentsContext", TestDatabase.Create("files", "AttachmentsDB/sql/XTFiles.sql")));
        }
    }

    /// <summary>
    /// Attachments and attachment types through AttachmentsCoreClient as the attachments control calls it
    /// </summary>
    public class AttachmentsTests : IClassFixture<AttachmentsFixture>
    {
        private readonly CoreClient _client;
        private readonly AttachmentsCoreClient _att = new AttachmentsCoreClient();
        private readonly int _userID;

        public AttachmentsTests(AttachmentsFixture core)
        {
            _client = core.Login();
            _att.SetSessionData(_client.GetApplication());
            _userID = ((XTCore.XTApplication)_client.GetApplication()).LoginUser.AutoID;
        }

        private AttachmentInfoData NewInfo(DataType type, int dataID, string name)
        {
            // Describes a first version marked as newest, owned by the login user and stamped with
            // the UTC time.
            return new AttachmentInfoData { DataType = type, DataID = dataID, VersionNr = 1, IsNewest = true, FileName = name, EmployeeID = _userID, StorageTime = DateTime.UtcNow };
        }

        [Fact]
        public void AttachmentIsAddedCheckedOutVersionedDownloadedAndDeleted()
        {
            var tree = _client.GetPackageMethods();
            int node = PackageTreeTests.Add(tree, -1, "Attached");
            byte[] first = Encoding.UTF8.GetBytes("first version"), second = Encoding.UTF8.GetBytes("second version, longer");

            // AddAttachment returns the new attachment's AutoID.
            int id = _att.AddAttachment(NewInfo(DataType.Package, node, "notes.txt").Clone(), first);
            var info = _att.GetNodeAttachmentInfos(node, false).Single();
            Assert.Equal(id, info.AutoID);
            Assert.Equal(first, _att.GetFile(info.FileID));
            // For a child node, passing true also lists its ancestors' attachments, so the
            // parent's single attachment appears.
            Assert.Equal(info.AutoID, _att.GetNodeAttachmentInfos(PackageTreeTests.Add(tree, node, "Child"), true).Single().AutoID);

            // Passing false checks the attachment out to the login user. Passing true releases it
            // back to 0.
            _att.CheckoutAttachment(id, false);
            Assert.Equal(_userID, _att.GetNodeAttachmentInfos(node, false).Single().CheckoutEmployeeID);
            _att.CheckoutAttachment(id, true);
            Assert.Equal(0, _att.GetNodeAttachmentInfos(node, false).Single().CheckoutEmployeeID);

            // finish editing: check out, upload the next version, release
            _att.CheckoutAttachment(id, false);
            info = _att.GetNodeAttachmentInfos(node, false).Single();
            // With VersionNr raised to 2, AddAttachment returns the same AutoID: the upload is
            // stored as a new version, not a new attachment.
            info.VersionNr += 1;
            info.StorageTime = DateTime.UtcNow;
            Assert.Equal(id, _att.AddAttachment(info.Clone(), second));
            _att.CheckoutAttachment(id, true);
            var newest = _att.GetNodeAttachmentInfos(node, false).Single();
            Assert.Equal(new[] { 2, 0 }, new[] { (int)newest.VersionNr, newest.CheckoutEmployeeID });
            Assert.Equal(second, _att.GetFile(newest.FileID));
            // Both versions are kept. They are sorted before comparing, so the order GetVersions
            // returns does not matter.
            Assert.Equal(new short[] { 1, 2 }, _att.GetVersions(id).Select(v => v.VersionNr).OrderBy(v => v));

            // Deleting removes the info, every version and the bytes: GetFile then returns null.
            _att.DeleteAttachment(id);
            Assert.Empty(_att.GetNodeAttachmentInfos(node, false));
            Assert.Empty(_att.GetVersions(id));
            Assert.Null(_att.GetFile(newest.FileID));
        }

        [Fact]
        public void EmployeeAndSessionAttachmentsAreListedAndAnAddIsUndone()
        {
            var tree = _client.GetPackageMethods();
            int node = PackageTreeTests.Add(tree, -1, "Sessions");
            var day = DateTime.Today.AddDays(-1);
            // The session is dated yesterday from 7 to 8, one hour, and owned by the login user.
            int session = tree.AddSession(tree.GetPackageLists(node).Node, new DalteRen.DataContracts.SessionData { Date = day, StartTime = day.AddHours(7), EndTime = day.AddHours(8), Hours = 1, Description = "meeting", EmployeeID = _userID });
            // An attachment can hang on a session, selected by DataType.Session and the session's
            // ID.
            int minutes = _att.AddAttachment(NewInfo(DataType.Session, session, "minutes.txt"), new byte[] { 4, 5 });
            Assert.Equal(minutes, _att.GetSessionAttachmentInfos(session).Single().AutoID);

            int id = _att.AddAttachment(NewInfo(DataType.Employee, _userID, "cv.pdf"), new byte[] { 1, 2, 3 });
            Assert.Equal(id, _att.GetEmployeeAttachmentInfos(_userID).Single(a => a.FileName == "cv.pdf").AutoID);

            // The last command is the employee attachment add, and undoing it must remove that
            // attachment again.
            _client.UndoLastCommand(4803);
            Assert.DoesNotContain(_att.GetEmployeeAttachmentInfos(_userID), a => a.AutoID == id);
        }

        [Fact]
        public void AttachmentTypesAreCreatedEditedAndDeleted()
        {
            // Suffixes is a list separated by semicolons.
            var type = new AttachmentTypeData { Title = "Drawing", Description = "CAD drawings", Suffixes = "dwg;dxf", Memo = "" };
            // The ID returned is copied onto the object, because EditAttachmentType and
            // DeleteAttachmentType find the type by it.
            type.AutoID = _att.AddAttachmentType(type);
            Assert.Equal("dwg;dxf", _att.GetAttachmentTypes().Single(t => t.AutoID == type.AutoID).Suffixes);

            type.Suffixes = "dwg";
            _att.EditAttachmentType(type);
            Assert.Equal("dwg", _att.GetAttachmentTypes().Single(t => t.AutoID == type.AutoID).Suffixes);

            _att.DeleteAttachmentType(type.AutoID);
            Assert.DoesNotContain(_att.GetAttachmentTypes(), t => t.AutoID == type.AutoID);
        }
    }
}
