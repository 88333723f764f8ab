/*
 * Drives the package tree as a logged-in user through the core client's package interface:
 * building nodes, browsing, favourites, path lookup, search and the last-booked list. Each test
 * creates its own uniquely named project under parent -1 on the fixture's shared database and
 * finds its nodes by the IDs that Add returns. Add is also used by StaffTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Browsing the tree, favourites, open by path, search and last booked, through PackageClient
    /// </summary>
    public class PackageTreeTests : IClassFixture<CoreFixture>
    {
        private readonly CoreFixture _core;
        private readonly CoreClient _client;
        private readonly IPackageMethods _tree;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test logs in again and gets its own
        /// package interface over the shared database.
        /// </summary>
        public PackageTreeTests(CoreFixture core)
        {
            _core = core;
            _client = core.Login();
            _tree = _client.GetPackageMethods();
        }

        public static PackageLists NewLists()
        {
            // The default wage gives the new package a valid wage list; the empty employee and
            // group lists assign no one.
            return new PackageLists { Employees = new List<EmployeeData>(), Groups = new List<GroupData>(), Wages = new List<WageData> { InterfaceTools.GetNewDefaultWage() } };
        }

        public static int Add(IPackageMethods tree, int parentID, string caption)
        {
            return tree.AddPackage(parentID, new PackageData { Caption = caption, Actual = true }, NewLists());
        }

        [Fact]
        public void TreeIsBrowsedFromProjectsToSubtreeAndNodeLists()
        {
            // Builds three levels. GetNodes lists only the direct child, while GetPackageTree
            // returns all three nodes, the project included.
            int project = Add(_tree, -1, "Browse");
            int child = Add(_tree, project, "Design");
            Add(_tree, child, "Drafts");

            var projectData = _tree.GetProjects(true).Single(p => p.AutoID == project);
            Assert.Equal(child, _tree.GetNodes(projectData).Single().AutoID);
            Assert.Equal(3, _tree.GetPackageTree(project, 10, true).Count);
            var lists = _tree.GetPackageLists(child);
            Assert.Equal("Design", lists.Node.Caption);
            Assert.True(lists.AccessPackage.HasReadAccess);
            Assert.Equal(DalteRen.Enums.TimeStampResult.Valid, _tree.CheckStrucTimeStamp(child));
            Assert.Contains(_tree.GetAccessColums().Columns, c => c.ColumnID == (int)DalteRen.Enums.ColumnsPackage.DEBITHOURS);
        }

        [Fact]
        public void StructureStampIsValidAgainAfterAReload()
        {
            int project = Add(_tree, -1, "Stamped");
            var node = _tree.GetProjects(true).Single(p => p.AutoID == project);
            // A second client adds a node, so this client's structure stamp for the project is no
            // longer valid. Reloading the nodes with true makes it valid again.
            Add(_core.Login().GetPackageMethods(), project, "Added elsewhere");
            Assert.NotEqual(DalteRen.Enums.TimeStampResult.Valid, _tree.CheckStrucTimeStamp(project));
            _tree.GetNodes(node, true);
            Assert.Equal(DalteRen.Enums.TimeStampResult.Valid, _tree.CheckStrucTimeStamp(project));
        }

        [Fact]
        public void FavouritesAreAddedListedAndRemoved()
        {
            int project = Add(_tree, -1, "Favs");
            int child = Add(_tree, project, "Starred");
            // The favourite is set on the node read back through GetPackageLists.
            _tree.AddFavourite(_tree.GetPackageLists(child).Node);

            Assert.Contains(_tree.GetFavourites(), f => f.AutoID == child);
            var projectFav = _tree.GetFavouriteProjects().Single(f => f.Node.AutoID == project);
            // The project appears among the favourite projects because one of its children is
            // starred.
            Assert.True(projectFav.IsChildFavourite);
            var childFav = _tree.GetFavouriteNodes(projectFav).Single(f => f.Node.AutoID == child);
            Assert.True(childFav.IsFavourite);

            _tree.RemoveFavourite(childFav);
            Assert.DoesNotContain(_tree.GetFavourites(), f => f.AutoID == child);
        }

        [Fact]
        public void NodeIsOpenedByPathAndFoundBySearch()
        {
            int project = Add(_tree, -1, "Paths");
            int child = Add(_tree, project, "Level One");
            int leaf = Add(_tree, child, "Leaf");

            // A path is the node captions from the project down, joined by backslashes. The result
            // holds every node on the way, in order, with LeafID being the last.
            var result = _tree.LoadPath("Paths\\Level One\\Leaf");
            Assert.True(result.Success);
            Assert.Equal(leaf, result.LeafID);
            Assert.Equal(new[] { project, child, leaf }, result.Nodes.Select(n => n.AutoID));
            // One missing segment makes the whole lookup fail.
            Assert.False(_tree.LoadPath("Paths\\Nowhere").Success);

            // The search ignores case: "level" finds "Level One".
            var found = _tree.SearchNodes(new SearchNodesData { SearchText = "level", MaxResults = 10 });
            Assert.Contains(found, l => l.Node.AutoID == child);
            // all words must match: a first word found nowhere finds nothing
            Assert.DoesNotContain(_tree.SearchNodes(new SearchNodesData { SearchText = "nowhere level", MaxResults = 10 }), l => l.Node.AutoID == child);
        }

        [Fact]
        public void LastBookedNodesFollowTheSessions()
        {
            int project = Add(_tree, -1, "Booked");
            int leaf = Add(_tree, project, "Work");
            var day = DateTime.Today.AddDays(-1);
            // The session is booked the day before today, so it lies in the past. GetLastBooked is
            // expected to put this node first.
            _tree.AddSession(_tree.GetPackageLists(leaf).Node, new SessionData
            {
                Date = day, StartTime = day.AddHours(8), EndTime = day.AddHours(9), Hours = 1, Description = "booked", EmployeeID = 1
            });
            Assert.Equal(leaf, _tree.GetLastBooked(5).First().Node.AutoID);
        }
    }
}
