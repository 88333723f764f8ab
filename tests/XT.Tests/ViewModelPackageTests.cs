/*
 * Drives the view models against the database set up by ViewModelFixture, which resets the
 * per-process singletons and logs in as admin. Tests create packages with ViewModelFixture.Create
 * and run commands through UIApplication.ExecuteCommand. Each result is checked twice: in the
 * RootNode and UINode tree, and in the stored data read through Server. ViewModelFixture.Undo
 * reverts the last command and returns its action code, which the tests compare with the expected
 * action. Move and copy commands get the dispatcher of the test thread. A second context opened
 * with LocalContext.Login has its own tree, server session and command list, reached through its
 * handle.
 */
using System.Linq;
using System.Windows.Threading;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTViewModel;
using XTViewModel.VMCommand;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// View models: the tree through RootNode and UINode, and the package commands as the node windows and
    /// the COM objects run them through UIApplication
    /// </summary>
    public class ViewModelPackageTests : IClassFixture<ViewModelFixture>
    {
        /// <summary>
        /// The dispatcher of the thread that first uses this class, passed to the move and copy
        /// commands.
        /// </summary>
        private static readonly Dispatcher Ui = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The fixture is not used here; xUnit creates it before this class, and that is what
        /// resets the singletons and logs in.
        /// </summary>
        public ViewModelPackageTests(ViewModelFixture core)
        {
        }

        /// <summary>
        /// Package methods of the default server session, fetched again on each access.
        /// </summary>
        private static IPackageMethods Server => CurrentServer.Instance().PackageMethods;

        [Fact]
        public void TreeIsBrowsedThroughRootNodeAndUINode()
        {
            int project = PackageTreeTests.Add(Server, -1, "Browse");
            int leaf = PackageTreeTests.Add(Server, PackageTreeTests.Add(Server, project, "Design"), "Drafts");
            // The nodes were added through the server, not through view models, so RootNode is
            // refreshed to pick up the new project.
            RootNode.GetInstance().ForceRefresh();

            UINode projectNode = RootNode.GetInstance().Childs.Single(n => n.Title == "Browse");
            Assert.True(projectNode.isRoot && projectNode.HasChildren);
            // The project is expanded before its Childs are read.
            projectNode.IsExpanded = true;
            UINode design = projectNode.Childs.Single();
            Assert.Same(projectNode, design.Parent);
            // PathText joins the captions from the project down, separated by backslashes.
            Assert.Equal("Browse\\Design", design.PathText);
            Assert.Equal("Design", design.ListData.Node.Caption);
            Assert.False(design.IsReadOnly);
            Assert.Empty(design.Sessions);

            // The lookup by ID returns Drafts under the same Design object already in the tree.
            UINode found = UINode.GetUINodeByID(leaf);
            Assert.Equal("Browse\\Design\\Drafts", found.PathText);
            Assert.Same(design, found.Parent);
            // With the leaf's own ID, the restricting node found is the leaf itself.
            Assert.Equal(leaf, VMTools.GetRestrictingNode(found, leaf).Package.AutoID);
        }

        [Fact]
        public void PackagesAreCreatedEditedAndTheEditUndone()
        {
            UINode project = ViewModelFixture.Create(null, "Create");
            UINode child = ViewModelFixture.Create(project, "Sub");
            Assert.Equal(project.Package.AutoID, Server.GetPackageLists(child.Package.AutoID).Node.ParentID);
            Assert.Equal(CommonStrings.Strings.Header_PackageAdd, UIApplication.GetLastCommandHeader());

            child.Package.Description = "changed";
            child.ListData.Node.DebitHours = 5;
            // The change is made on the child's own Package and ListData, then stored by the edit
            // command.
            UIApplication.ExecuteCommand(new PackageEditCommandUI(child, false, false));
            Assert.Equal("changed", Server.GetPackageLists(child.Package.AutoID).Node.Description);
            Assert.Equal("changed", child.Package.Description);

            // The first undo reverts the edit and sets the view model's description back to empty;
            // the second removes the created child.
            Assert.Equal(SharedConst.ACTION_EDITNODE, ViewModelFixture.Undo());
            Assert.Equal(string.Empty, child.Package.Description);
            Assert.Equal(SharedConst.ACTION_CREATEPACKAGE, ViewModelFixture.Undo());
            Assert.Empty(project.Childs);
        }

        [Fact]
        public void PackagesAreMovedCopiedDeletedAndRestored()
        {
            UINode source = ViewModelFixture.Create(null, "Source");
            UINode target = ViewModelFixture.Create(null, "Target");
            UINode moved = ViewModelFixture.Create(source, "Moved");
            ViewModelFixture.Create(moved, "Inner");

            // The move updates both the view model's parent and child lists and the stored parent
            // ID.
            UIApplication.ExecuteCommand(new PackageMoveCommandUI(target, moved, false, Ui));
            Assert.Same(target, moved.Parent);
            Assert.Contains(moved, target.Childs);
            Assert.Empty(source.Childs);
            Assert.Equal(target.Package.AutoID, Server.GetPackageLists(moved.Package.AutoID).Node.ParentID);
            // Undo moves the node back under Source, in the view model and on the server.
            Assert.Equal(SharedConst.ACTION_MOVENODE, ViewModelFixture.Undo());
            Assert.Same(source, moved.Parent);
            Assert.Equal(source.Package.AutoID, Server.GetPackageLists(moved.Package.AutoID).Node.ParentID);

            // The command is kept so that its CopyID, known once it has run, can pick out the copy
            // under Target.
            var copy = new PackageCopyCommandUI(target, moved, false, Ui);
            UIApplication.ExecuteCommand(copy);
            UINode copied = target.Childs.Single(n => n.Package.AutoID == copy.CopyID);
            Assert.Equal("Inner", copied.Childs.Single().Title);
            Assert.Equal("Target\\Moved\\Inner", UINode.GetUINodeByID(copied.Childs.Single().Package.AutoID).PathText);

            UIApplication.ExecuteCommand(new PackageDeleteCommandUI(copied));
            Assert.Empty(target.Childs);
            // Undoing the delete puts the copy back as Target's only child.
            Assert.Equal(SharedConst.ACTION_DELETENODE, ViewModelFixture.Undo());
            Assert.Single(target.Childs);

            // commands of a second context go to its own server session, and a project deleted
            // there leaves that context's project list
            ViewModelFixture.Create(null, "Gone");
            // Logs in a second context; the returned handle selects that context's RootNode,
            // LocalContext and server session.
            int handle = LocalContext.Login("admin", "secret").Result;
            UINode gone = RootNode.GetInstance(handle).Childs.Single(n => n.Title == "Gone");
            LocalContext.Instance(handle).ExecuteCommand(new PackageAdjustDatesCommandUI(gone));
            // The command header is read from the second context's server session, where the
            // command ran.
            Assert.Equal(CommonStrings.Strings.Header_AdjustDates, CurrentServer.Instance(handle).Server.GetLastCommandHeader());
            LocalContext.Instance(handle).ExecuteCommand(new PackageCalculateDebitValuesCommandUI(gone, false));
            Assert.Equal(CommonStrings.Strings.Header_CalculateDebitValues, CurrentServer.Instance(handle).Server.GetLastCommandHeader());
            LocalContext.Instance(handle).ExecuteCommand(new PackageDeleteCommandUI(gone));
            Assert.DoesNotContain(RootNode.GetInstance(handle).Childs, n => n.Title == "Gone");
        }

        [Fact]
        public void StateProgressAndFinishAreSetAndUndone()
        {
            UINode project = ViewModelFixture.Create(null, "States");
            UINode child = ViewModelFixture.Create(project, "Task");

            // Setting the state on the project also sets it on its child.
            UIApplication.ExecuteCommand(new PackageSetStateCommandUI(project, NodeState.nsCritical));
            Assert.Equal(NodeState.nsCritical, child.Package.NodeState);
            Assert.Equal(NodeState.nsCritical, Server.GetPackageLists(project.Package.AutoID).Node.NodeState);
            Assert.Equal(SharedConst.ACTION_SETNODESTATE, ViewModelFixture.Undo());
            // Undo restores the project's previous state, nsOK.
            Assert.Equal(NodeState.nsOK, project.Package.NodeState);

            UIApplication.ExecuteCommand(new PackageSetProgressCommandUI(child, 100));
            Assert.Equal(100, child.Package.Progress);

            // Finishing the project makes both the project and its child inactive.
            UIApplication.ExecuteCommand(new PackageFinishCommandUI(project, true));
            Assert.False(project.Package.Actual);
            Assert.False(child.Package.Actual);
            // Undo of the finish is expected to fail; reading Result of the faulted task wraps the
            // failure in an AggregateException.
            Assert.Throws<System.AggregateException>(() => ViewModelFixture.Undo());
            // The project is made active again by a second finish command with false.
            UIApplication.ExecuteCommand(new PackageFinishCommandUI(project, false));
            Assert.True(project.Package.Actual);
        }

        [Fact]
        public void EditorsAreBequeathedToSubPackages()
        {
            UINode project = ViewModelFixture.Create(null, "Bequeath");
            UINode child = ViewModelFixture.Create(project, "Heir");
            var staff = CurrentServer.Instance().EmployeeMethods;
            int emp = StaffTests.AddEmployee(staff, "erbin");
            int group = staff.CreateGroup(new GroupData { Name = "Heirs", Description = "", Memo = "" });
            project.ListData.Employees = new[] { staff.GetEmployee(emp) }.ToList();
            project.ListData.Groups = staff.GetGroups().Where(g => g.AutoID == group).ToList();
            // The edit command first gives the project the employee and the group that are then
            // passed down.
            UIApplication.ExecuteCommand(new PackageEditCommandUI(project, false, false));

            // Only the listed employee and group IDs are passed to the sub-packages.
            UIApplication.ExecuteCommand(new PackageBequeathEditorsCommandUI(project, new[] { emp }, new[] { group }));
            Assert.Equal(emp, child.ListData.Employees.Single().AutoID);
            Assert.Equal(group, child.ListData.Groups.Single().AutoID);
            // Undo of the bequest empties the child's employee list again.
            Assert.Equal(SharedConst.ACTION_BEQUEATHEMPLOYEES, ViewModelFixture.Undo());
            Assert.Empty(child.ListData.Employees);
        }
    }
}
