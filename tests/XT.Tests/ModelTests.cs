/*
 * Runs the EF contexts against freshly created Firebird databases: the main model, the work
 * calendar context and the attachments context. Each writes rows and then reads them back through
 * a new context, so reads come from the database rather than from objects the first context
 * tracks. The main model database is created once per class and upgraded in the static
 * constructor, so all tests here share it.
 */
using System;
using System.Data.Entity;
using System.Linq;
using XTModel;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The three EF contexts of the first commit read and write through the shipped mapping
    /// </summary>
    public class ModelTests
    {
        private static readonly string Db = TestDatabase.Create("model", "XTModel/sql/XTModel.sql");

        /// <summary>
        /// Runs after Db is set, because static field initialisers run before the static
        /// constructor body.
        /// </summary>
        static ModelTests()
        {
            XTDatabase.XTDatabase.Init(TestDatabase.EntityString("XTModel", Db));
        }

        private static Entities Context()
        {
            return new Entities(TestDatabase.EntityString("XTModel", Db));
        }

        [Fact]
        public void PackagesRoundTripWithKeysNavigationsLinksAndDetails()
        {
            int rootID, childID, empID;
            using (var ent = Context())
            {
                var emp = new MITARBEI { NAME = "anna", NACHNAME = "Berg", ARCHIVE = "N" };
                var group = new GROUPS { NAME = "Team" };
                // Builds a root with a child that carries an employee, a group holding the same
                // employee, and one session. SaveChanges must insert these in dependency order and
                // fill in the generated keys.
                var root = new ARBPAK { NAME = "Root", AKTUELL = "Y", ARBPAKDetails = new ARBPAKDetails { MEMO = "memo", USERTEXT1 = "A-1" } };
                var child = new ARBPAK { NAME = "Child", AKTUELL = "Y", Parent = root, ARBPAKDetails = new ARBPAKDetails() };
                child.MITARBEI.Add(emp);
                child.GROUPS.Add(group);
                group.MITARBEI.Add(emp);
                child.ARBSIT.Add(new ARBSIT { DATUM = new DateTime(2026, 3, 2), STARTZEIT = new TimeSpan(8, 0, 0), ENDZEIT = new TimeSpan(9, 30, 0), STUNDEN = 1.5m, MITARBEI = emp });
                ent.ARBPAK.Add(root);
                ent.ARBPAK.Add(child);
                ent.SaveChanges();
                // Keys are filled in from the database on save; the child, added after the root,
                // is expected to get the higher key.
                Assert.True(root.ARBEITSPAKETID > 0 && child.ARBEITSPAKETID > root.ARBEITSPAKETID && emp.MITARBEITERID > 0);
                rootID = root.ARBEITSPAKETID; childID = child.ARBEITSPAKETID; empID = emp.MITARBEITERID;
            }
            using (var ent = Context())
            {
                // Explicit Includes in a fresh context prove that the parent link and the details
                // row were stored.
                var root = ent.ARBPAK.Include(p => p.Childs).Include(p => p.ARBPAKDetails).Single(p => p.ARBEITSPAKETID == rootID);
                Assert.Equal("A-1", root.ARBPAKDetails.USERTEXT1);
                Assert.Equal(childID, root.Childs.Single().ARBEITSPAKETID);
                // The nested Include also loads the group's members, so the employee is reached
                // both directly and through the group.
                var child = ent.ARBPAK.Include(p => p.MITARBEI).Include(p => p.GROUPS.Select(g => g.MITARBEI)).Include(p => p.ARBSIT).Single(p => p.ARBEITSPAKETID == childID);
                Assert.Equal(empID, child.MITARBEI.Single().MITARBEITERID);
                Assert.Equal("anna", child.GROUPS.Single().MITARBEI.Single().NAME);
                Assert.Equal(new TimeSpan(9, 30, 0), child.ARBSIT.Single().ENDZEIT);
                // Filters through the many-to-many link inside the query itself, so the filter
                // runs as SQL.
                Assert.Equal(1, ent.ARBPAK.Count(p => p.MITARBEI.Any(m => m.NAME == "anna")));

                // The stored procedure drops the employee link in the database. The result is
                // checked from a fresh context, which reads the link table anew.
                ent.REMOVEEMPLOYEEFROMPACKAGE(childID, empID);
            }
            using (var ent = Context())
            {
                // SelectMany without Include reads the link rows straight from the table.
                Assert.Empty(ent.ARBPAK.Where(p => p.ARBEITSPAKETID == childID).SelectMany(p => p.MITARBEI).ToList());
                var child = ent.ARBPAK.Include(p => p.GROUPS).Single(p => p.ARBEITSPAKETID == childID);
                // Clearing the loaded collection deletes the group links on save, while the
                // package itself is only renamed.
                child.GROUPS.Clear();
                child.NAME = "Renamed";
                ent.SaveChanges();
            }
            using (var ent = Context())
            {
                var child = ent.ARBPAK.Include(p => p.GROUPS).Single(p => p.ARBEITSPAKETID == childID);
                Assert.Equal("Renamed", child.NAME);
                Assert.Empty(child.GROUPS);
            }
        }

        [Fact]
        public void WorkCalendarContextWritesHoursAndWorkplans()
        {
            // The work calendar context is reached through a singleton and pointed at the same
            // database as the main model.
            var db = WorkCalendarDB.XTDatabaseWc.GetInstance();
            db.Init(Db);
            using (var ent = db.GetEnt())
            {
                var day = new WorkCalendarDB.STUNDEN { DATUM = new DateTime(2026, 3, 2), MITARBEITERID = 1, SOLLSTUNDEN = 8, URLAUBSTUNDEN = 8 };
                ent.STUNDEN.Add(day);
                ent.WORKPLAN.Add(new WorkCalendarDB.WORKPLAN { EMPLOYEEID = 1, VALIDFROM = new DateTime(2026, 1, 1), HOURSMON = 8 });
                ent.SaveChanges();
                Assert.True(day.AUTOID > 0);
            }
            using (var ent = db.GetEnt())
            {
                Assert.Equal(8, ent.STUNDEN.Single(s => s.MITARBEITERID == 1).URLAUBSTUNDEN);
                Assert.Equal(8, ent.WORKPLAN.Single().HOURSMON);
            }
        }

        [Fact]
        public void AttachmentFilesGetTheirGeneratedKey()
        {
            // Attachments live in a separate database built from their own script.
            string files = TestDatabase.Create("files", "AttachmentsDB/sql/XTFiles.sql");
            AttachmentsDB.AttachmentsDatabase.Init(TestDatabase.EntityString("AttachmentsContext", files));
            var file = new AttachmentsDB.FILES { FILENAME = "a.txt", FILEDATA = new byte[] { 1, 2, 3 } };
            using (var ent = AttachmentsDB.AttachmentsDatabase.GetContext())
            {
                ent.FILES.Add(file);
                ent.SaveChanges();
            }
            using (var ent = AttachmentsDB.AttachmentsDatabase.GetContext())
            {
                // file.AUTOID was filled in by the first save and locates the row; the bytes must
                // come back unchanged.
                Assert.Equal(new byte[] { 1, 2, 3 }, ent.FILES.Single(f => f.AUTOID == file.AUTOID).FILEDATA);
            }
        }
    }
}
