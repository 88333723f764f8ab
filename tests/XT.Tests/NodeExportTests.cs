/*
 * Checks export profiles and the XML export of nodes through a NodeExportCoreClient that is bound
 * to the application of a session logged in through CoreFixture. The constructor logs in, takes
 * the package methods used to build test trees, and binds the export client before any test runs.
 * Profile returns a new active profile on each call, so tests can change it freely. The export
 * tests build a small tree with sessions or costs, load the exported bytes into an XDocument and
 * check its processing instruction and its ExportUnit, Session, Cost and ExportSettings elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DalteRen;
using DalteRen.DataContracts;
using NodeExportCoreConnector;
using NodeExportInterface.DataContracts;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Export profiles and the XML export of nodes, through NodeExportCoreClient as the export window calls it
    /// </summary>
    public class NodeExportTests : IClassFixture<CoreFixture>
    {
        private readonly CoreFixture _core;
        private readonly CoreClient _client;
        private readonly IPackageMethods _tree;
        /// <summary>
        /// A new instance for each test, bound to the session's application in the constructor
        /// before any test uses it.
        /// </summary>
        private readonly NodeExportCoreClient _export = new NodeExportCoreClient();

        public NodeExportTests(CoreFixture core)
        {
            _core = core;
            // xUnit builds a new class instance for each test, so each test logs in again against
            // the shared fixture's database.
            _client = core.Login();
            _tree = _client.GetPackageMethods();
            _export.SetApplication(_client.GetApplication());
            // the user's settings are stored, as after any session of the desktop
            _client.SaveUserSettings(_client.GetUserSettings());
        }

        /// <summary>
        /// The employee and group lists are set to empty lists rather than left null, and the
        /// period covers the last seven days up to today.
        /// </summary>
        private static ExportFilter Profile(string name, int nodeID)
        {
            return new ExportFilter
            {
                SettingsName = name, NodeId = nodeID, Active = true, EmployeeIDs = new List<int>(), GroupIDs = new List<int>(),
                SessionsFrom = DateTime.Today.AddDays(-7), SessionsUntil = DateTime.Today, XSLFilePath = "nodes.xsl"
            };
        }

        [Fact]
        public void ProfilesAreAddedSavedActivatedAndRemoved()
        {
            _export.AddExportFilter(Profile("Monthly", -1));
            _export.AddExportFilter(Profile("Weekly", -1));
            // A second profile with a name already in use is refused with ApplicationException.
            Assert.Throws<ApplicationException>(() => _export.AddExportFilter(Profile("Monthly", -1)));
            Assert.Equal("Weekly", _export.GetExportFilters().Single(f => f.Active).SettingsName);

            var monthly = _export.GetExportFilters().Single(f => f.SettingsName == "Monthly");
            // The chained assignment sets all three flags to true.
            monthly.BilledNodesOnly = monthly.UsePeriod = monthly.Active = true;
            monthly.EmployeeIDs.Add(1);
            _export.SaveExportFilter(monthly);
            var read = _export.GetExportFilters().Single(f => f.SettingsName == "Monthly");
            Assert.True(read.Active && read.BilledNodesOnly && read.UsePeriod);
            Assert.Equal(new[] { 1 }, read.EmployeeIDs);
            // Saving Monthly as active has turned Weekly off, so only one profile stays active.
            Assert.False(_export.GetExportFilters().Single(f => f.SettingsName == "Weekly").Active);

            // Weekly is activated before Monthly is removed, so one active profile remains
            // afterwards.
            _export.SetActiveFilter("Weekly");
            _export.RemoveExportFilter("Monthly");
            Assert.Equal("Weekly", _export.GetExportFilters().Single(f => f.Active).SettingsName);
        }

        [Fact]
        public void ProfileWithoutPeriodIsListedOnceSaved()
        {
            var profile = Profile("Open", -1);
            // A profile without a period, where both bounds are null, is accepted and read back
            // with a null start.
            profile.SessionsFrom = profile.SessionsUntil = null;
            _export.AddExportFilter(profile);
            Assert.Null(_export.GetExportFilters().Single(f => f.SettingsName == "Open").SessionsFrom);
        }

        [Fact]
        public void SubtreeIsExportedWithItsParentsSessionsAndStylesheet()
        {
            // The tree is Export with Design and Other below it, and Drafts below Design.
            int project = PackageTreeTests.Add(_tree, -1, "Export");
            int design = PackageTreeTests.Add(_tree, project, "Design");
            int drafts = PackageTreeTests.Add(_tree, design, "Drafts");
            int other = PackageTreeTests.Add(_tree, project, "Other");
            var day = DateTime.Today.AddDays(-1);
            // Each leaf gets a two-hour session yesterday: Drafts at 8:00 (i = 0) and Other at
            // 10:00 (i = 1).
            foreach (var leaf in new[] { drafts, other }.Select((id, i) => new { id, start = day.AddHours(8 + 2 * i) }))
            {
                _tree.AddSession(_tree.GetPackageLists(leaf.id).Node, new SessionData { Date = day, StartTime = leaf.start, EndTime = leaf.start.AddHours(2), Hours = 2, Description = "work", EmployeeID = 1 });
            }

            var xml = XDocument.Load(new MemoryStream(_export.XMLExport(Profile("Design", design)).ExportData));
            Assert.Contains("nodes.xsl", xml.Nodes().OfType<XProcessingInstruction>().Single().Data);
            // The export holds the chosen node, its descendant and its parent project, with PK and
            // PR prefixes; Other is left out. Sorting makes the check independent of element
            // order.
            Assert.Equal(new[] { "PK" + design, "PK" + drafts, "PR" + project }, xml.Root.Elements("ExportUnit").Select(u => u.Attribute("NodeID").Value).OrderBy(id => id));
            // Only the session of Drafts is in the subtree, so Other's session is not exported.
            Assert.Equal("PK" + drafts, xml.Root.Elements("Session").Single().Element("NodeID").Value);
            Assert.Equal("PK" + design, xml.Root.Element("ExportSettings").Element("ExportNode").Value);
        }

        [Fact]
        public void CostsOfOthersAreLeftOutForAUserWhoSeesOnlyOwnSessions()
        {
            _client.AddCostCategory(new CostCategoryData { Name = "Fees", Description = "", Memo = "" });
            int category = _tree.GetCostCategories().Single(c => c.Name == "Fees").AutoID;
            int project = PackageTreeTests.Add(_tree, -1, "Fees");
            _tree.AddCost(_tree.GetPackageLists(project).Node, new CostData { Date = DateTime.Today.AddDays(-1), NetCost = 100, GrossCost = 119, CategoryID = category, Description = "Fee", EmployeeID = 1, ResponsibleID = 1 });
            // The logged-in user sees the single cost in the export.
            Assert.Single(XDocument.Load(new MemoryStream(_export.XMLExport(Profile("Fees", project)).ExportData)).Root.Elements("Cost"));

            var staff = _client.GetEmployeeMethods();
            int viewer = StaffTests.AddEmployee(staff, "viewer");
            var access = staff.GetEmployeeNodeAccess(viewer, project);
            access.HasReadAccess = true;
            staff.SetEmployeeNodeAccess(viewer, project, access);
            // A second session for the viewer, who has only read access to the project; the cast
            // exposes the application's settings.
            var app = (XTCore.XTApplication)_core.Login("viewer").GetApplication();
            // With only own sessions shown, the viewer gets neither the cost booked by employee 1
            // nor any ExportUnit.
            app.Settings.UserSettings.SharedSettings.OnlyShowOwnSessions = true;
            var export = new NodeExportCoreClient();
            export.SetApplication(app);
            var xml = XDocument.Load(new MemoryStream(export.XMLExport(Profile("Fees", project)).ExportData));
            Assert.Empty(xml.Root.Elements("Cost"));
            Assert.Empty(xml.Root.Elements("ExportUnit"));
        }
    }
}
