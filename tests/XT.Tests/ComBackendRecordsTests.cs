/*
 * Exercises the COM object model (nodes, sessions, costs, attachments and attachment types) on the
 * ComBackendFixture session. Every change is checked against the connector's package methods or a
 * new XTRoot. Each test builds its own nodes with ComBackendFixture.Add and passes COM results to
 * Ok, which fails with the error text when ErrNo is not zero. Stored records are changed by Edit,
 * setting values and then Post, and removed by MoveTo or Delete. Attachment lists are refreshed
 * before they are read again by index.
 */
using System;
using System.IO;
using System.Linq;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using XTBackend2.Classes;
using XTBackend2.Interfaces;
using XTViewModel;
using Xunit;
using static XT.Tests.ComBackendFixture;
using XTRoot = XTBackend2.Classes.XT;

namespace XT.Tests
{
    /// <summary>
    /// COM backend: sessions, costs, attachments and attachment types of nodes over WCF against the
    /// server stand-in
    /// </summary>
    public class ComBackendRecordsTests : IClassFixture<ComBackendFixture>
    {
        private readonly ComBackendFixture _com;
        private readonly XTRoot _xt;
        /// <summary>
        /// Every dated record is placed on yesterday, at fixed hours.
        /// </summary>
        private readonly DateTime _day = DateTime.Today.AddDays(-1);

        public ComBackendRecordsTests(ComBackendFixture fixture)
        {
            _com = fixture;
            _xt = fixture.Xt;
        }

        /// <summary>
        /// Read from the connector instance on every access, so the checks do not depend on the COM
        /// objects' own state.
        /// </summary>
        private static IPackageMethods Tree => CurrentServer.Instance().PackageMethods;

        [Fact]
        public void SessionsAreAddedEditedMovedAndDeleted()
        {
            int project = _com.Add(-1, "Sessions");
            int a = _com.Add(project, "A");
            int b = _com.Add(project, "B");
            var session = new Session();
            session.Date = _day;
            session.StartTime = _day.AddHours(8);
            session.EndTime = _day.AddHours(10);
            session.Hours = 2;
            session.Description = "first";
            // The session runs 8 to 10 for 2 hours. After AddSession, the object carries the
            // AutoID the server assigned to it.
            Ok(_xt.GetNodeForID(a).AddSession(session));
            Assert.Equal(session.AutoID, Tree.GetPackageLists(a).Sessions.Single().AutoID);

            // The copy taken from the node's list can be edited and posted.
            Session stored = _xt.GetNodeForID(a).Sessions[0];
            Ok(stored.Edit());
            stored.Description = "edited";
            Ok(stored.Post());
            Assert.Equal("edited", Tree.GetPackageLists(a).Sessions.Single().Description);

            // Moving removes the session from A. Deleting it from B then leaves B empty as well.
            Ok(stored.MoveTo(_xt.GetNodeForID(b)));
            Assert.Empty(Tree.GetPackageLists(a).Sessions);
            Ok(_xt.GetNodeForID(b).Sessions[0].Delete());
            Assert.Empty(Tree.GetPackageLists(b).Sessions);
        }

        [Fact]
        public void SessionJustAddedIsEditedInPlace()
        {
            int node = _com.Add(-1, "Fresh session");
            var session = new Session();
            session.Date = _day;
            session.StartTime = _day.AddHours(12);
            session.EndTime = _day.AddHours(13);
            session.Hours = 1;
            session.Description = "new";
            // The same object passed to AddSession can be edited and posted straight away, without
            // fetching it from the list first.
            Ok(_xt.GetNodeForID(node).AddSession(session));
            Ok(session.Edit());
            session.Description = "edited";
            Ok(session.Post());
            Assert.Equal("edited", Tree.GetPackageLists(node).Sessions.Single().Description);
        }

        [Fact]
        public void CostsAreAddedWithCategoryAndResponsibleEditedMovedAndDeleted()
        {
            // The category is added on the server directly. RefreshLists lets the COM
            // CostCategories indexer find it by name.
            CurrentServer.Instance().Server.AddCostCategory(new CostCategoryData { Name = "Travel", Description = "", Memo = "", Offset = 0.19m });
            VMTools.Default.RefreshLists();
            int project = _com.Add(-1, "Costs");
            int a = _com.Add(project, "A");
            int b = _com.Add(project, "B");
            var cost = new Cost();
            cost.Date = _day;
            cost.Description = "Train";
            cost.Category = new XTRoot().CostCategories["Travel"];
            cost.Responsible = new XTRoot().Employees["admin"];
            cost.NetCost = 100;
            Ok(_xt.GetNodeForID(a).AddCost(cost));
            CostData stored = Tree.GetPackageLists(a).Costs.Single();
            Assert.Equal(new XTRoot().CostCategories["Travel"].AutoID, stored.CategoryID);
            // The responsible person is the login user, so the ID equals VMTools.Default.UserID.
            Assert.Equal(VMTools.Default.UserID, stored.ResponsibleID);
            // Gross cost is net plus offset: 100 × (1 + 0.19) = 119.
            Assert.Equal(119, stored.GrossCost);

            Cost edit = _xt.GetNodeForID(a).Costs[0];
            Ok(edit.Edit());
            edit.NetCost = 80;
            Ok(edit.Post());
            // The edited net cost is stored: 80.
            Assert.Equal(80, Tree.GetPackageLists(a).Costs.Single().NetCost);

            Ok(edit.MoveTo(_xt.GetNodeForID(b)));
            Assert.Empty(Tree.GetPackageLists(a).Costs);
            Ok(_xt.GetNodeForID(b).Costs[0].Delete());
            Assert.Empty(Tree.GetPackageLists(b).Costs);
        }

        [Fact]
        public void AttachmentsAreAddedLockedVersionedSavedAndDeleted()
        {
            string file = Path.GetTempFileName(), copy = Path.GetTempFileName();
            File.WriteAllText(file, "first");
            Attachments attachments = _xt.GetNodeForID(_com.Add(-1, "Attached")).Attachments;
            // The arguments are the source path, the stored file name, no type, then three text
            // fields.
            Ok(attachments.AddAttachment(file, "notes.txt", null, "remark", "", "v1"));
            attachments.Refresh();
            Attachment attachment = attachments[0];
            Assert.Equal("notes.txt", attachment.FileName);

            // Lock records the current user as LockedBy, which is visible after Refresh. Unlock is
            // called on the refreshed item.
            Ok(attachment.Lock());
            attachments.Refresh();
            Assert.Equal(VMTools.Default.UserID, attachments[0].LockedBy.AutoID);
            Ok(attachments[0].Unlock());

            File.WriteAllText(file, "second");
            // Update stores the changed file as a new version, so GetVersions returns two.
            Ok(attachment.Update(file, "v2"));
            IAttachmentList versions = null;
            Ok(attachment.GetVersions(ref versions));
            Assert.Equal(2, versions.Count);
            attachments.Refresh();
            // SaveTo writes the newest version's bytes to the given path.
            Ok(attachments[0].SaveTo(copy));
            Assert.Equal("second", File.ReadAllText(copy));

            Ok(attachments[0].Delete());
            attachments.Refresh();
            Assert.Equal(0, attachments.Count);

            // a file that is not there is not reported as added
            Assert.NotEqual(0, attachments.AddAttachment(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "gone.txt", null, "", "", "").ErrNo);
            attachments.Refresh();
            Assert.Equal(0, attachments.Count);
        }

        [Fact]
        public void AttachmentIsAddedWithTheTypeAskedFor()
        {
            var type = new AttachmentType();
            type.Name = "Letter";
            type.Description = "";
            type.Memo = "";
            type.Suffixes = "ltr";
            Ok(_xt.AttachmentTypes.AddCategory(type));
            Attachments attachments = _xt.GetNodeForID(_com.Add(-1, "Letters")).Attachments;
            // The type is looked up by name on a new XTRoot and passed to AddAttachment.
            Ok(attachments.AddAttachment(Path.GetTempFileName(), "reply.txt", new XTRoot().AttachmentTypes["Letter"], "", "", ""));
            attachments.Refresh();
            Assert.Equal("Letter", attachments[0].Type.Name);
        }

        [Fact]
        public void AttachmentTypesAreAddedEditedGivenToAnAttachmentAndDeleted()
        {
            var type = new AttachmentType();
            type.Name = "Drawing";
            type.Description = "";
            type.Memo = "";
            type.Suffixes = "dwg";
            Ok(_xt.AttachmentTypes.AddCategory(type));
            AttachmentType stored = new XTRoot().AttachmentTypes["Drawing"];
            Ok(stored.Edit());
            stored.Suffixes = "dwg;dxf";
            Ok(stored.Post());
            Assert.Equal("dwg;dxf", new XTRoot().AttachmentTypes["Drawing"].Suffixes);

            string file = Path.GetTempFileName();
            Attachments attachments = _xt.GetNodeForID(_com.Add(-1, "Typed")).Attachments;
            attachments.AddAttachment(file, "plan.dwg", null, "", "", "");
            attachments.Refresh();
            // Setting Type and calling Update stores the type with the new version.
            attachments[0].Type = stored;
            Ok(attachments[0].Update(file, "typed"));
            attachments.Refresh();
            Assert.Equal("Drawing", attachments[0].Type.Name);

            Ok(_xt.AttachmentTypes.DeleteCategory(new XTRoot().AttachmentTypes["Drawing"]));
            // After the delete, the indexer returns null for the name.
            Assert.Null(new XTRoot().AttachmentTypes["Drawing"]);
        }
    }
}
