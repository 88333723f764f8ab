using System;
using System.Linq;
using System.Runtime.InteropServices;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using XTBackend2.Classes;
using XTViewModel;
using Xunit;
using static XT.Tests.ComBackendFixture;
using XTRoot = XTBackend2.Classes.XT;

namespace XT.Tests
{
    /// <summary>
    /// COM backend: the root object, the tree and the node operations over WCF against the server stand-in.
    /// A new root object reads the tree anew, as a client's next CreateObject does.
    /// </summary>
    public class ComBackendTests : IClassFixture<ComBackendFixture>
    {
        /// <summary>
        /// Kept for its Add helper.
        /// </summary>
        private readonly ComBackendFixture _com;
        private readonly XTRoot _xt;

        public ComBackendTests(ComBackendFixture fixture)
        {
            _com = fixture;
            _xt = fixture.Xt;
        }

        /// <summary>
        /// Server-side view of nodes, read through the connector to check what the COM calls
        /// stored.
        /// </summary>
        private static IPackageMethods Tree => CurrentServer.Instance().PackageMethods;

        private int Add(int parentID, string caption) => _com.Add(parentID, caption);

        [Fact]
        public void InitSelectsTheWcfBackendAtTheGivenAddressAndLogonChecksThePassword()
        {
            // Drops the connector an earlier Init chose and clears the run-time settings, so Init
            // below must choose the WCF connector from the address alone.
            CoreFixture.SetStatic(typeof(CurrentServer), "_defaultInstance", new CurrentServer());
            WcfShared.WcfShared.Settings.Clear();
            var xt = new XTRoot();
            Ok(xt.Init(ComBackendFixture.Address));
            Assert.IsType<XTWCFConnector.WFCClient>(CurrentServer.Instance().Server);
            // Init also turns WCF security off in the run-time settings.
            Assert.Equal("true", WcfShared.WcfShared.Setting("DisableWcfSecurity"));

            // A wrong password gives error number -1 rather than an exception.
            Assert.Equal(-1, xt.Logon("admin", "wrong").ErrNo);
            Ok(xt.Logon("admin", "secret"));
            // The session data is the server's session handle, which Sessions.Start counts up from
            // 1, so a logon gives a positive number.
            Assert.True((int)CurrentServer.Instance().GetSessionData() > 0);
            Ok(xt.Logoff());
            // Logging on again after Logoff works, and the view models then know the logged-in
            // employee.
            Ok(xt.Logon("admin", "secret"));
            Assert.Equal("admin", VMTools.Default.LoginUser.Employee.Login);
        }

        [Fact]
        public void TreeIsBrowsedByProjectsChildsPathSearchAndID()
        {
            // Three levels, Browse, Design and Drafts, so parents, paths and search are checked on
            // a known shape.
            int project = Add(-1, "Browse");
            int design = Add(project, "Design");
            int drafts = Add(design, "Drafts");

            Nodes nodes = new XTRoot().Nodes;
            Node top = nodes.Projects["Browse"];
            Assert.Equal(project, top.AutoID);
            Assert.Null(top.Parent);
            Node child = top.Childs[0];
            Assert.Equal("Design", child.Title);
            Assert.Equal(project, child.Parent.AutoID);
            // Paths join titles with backslashes from the project down; a path with a missing step
            // gives null.
            Assert.Equal(drafts, nodes.NodeByPath("Browse\\Design\\Drafts").AutoID);
            Assert.Null(nodes.NodeByPath("Browse\\Missing"));
            Assert.Equal("Browse\\Design\\Drafts", _xt.GetNodeForID(drafts).Path);
            // The search matches part of a title: "rows" lies inside "Browse" but in neither
            // child, so only the project is found.
            Assert.Equal(new[] { project }, nodes.SearchNodes("rows").Cast<Node>().Select(n => n.AutoID));
        }

        [Fact]
        public void NodeDataAndTreeFiguresAreRead()
        {
            int work = Add(Add(-1, "Figures"), "Work");
            DateTime day = DateTime.Today.AddDays(-3);
            // Day + 1 is booked before day + 0, so the first and last dates cannot come from the
            // order of adding.
            foreach (int offset in new[] { 1, 0 })
            {
                DateTime start = day.AddDays(offset).AddHours(8);
                // Each session runs from 8:00 to 10:00, two hours, on its own day.
                Tree.AddSession(Tree.GetPackageLists(work).Node, new SessionData { Date = start.Date, StartTime = start, EndTime = start.AddHours(2), Hours = 2, Description = "work", EmployeeID = VMTools.Default.UserID });
            }

            Node node = new XTRoot().Nodes.NodeByPath("Figures");
            // The sessions sit on Work, below Figures, so these are totals over the tree: 2 + 2 =
            // 4 credit hours, one node below the project.
            Assert.Equal(4, node.CreditHours);
            Assert.Equal(1, node.TreeNodeCount);
            Assert.True(node.TreeHasSessions);
            Assert.Equal(day, node.TreeFirstSessionDate);
            Assert.Equal(day.AddDays(1), node.TreeLastSessionDate);
            // The last edit is the end of the later session: day + 1 at 8:00 plus 2 hours.
            Assert.Equal(day.AddDays(1).AddHours(10), node.LastEditDate);
            Assert.Equal(2, node.Childs["Work"].TreeSessionCount);
            Assert.False(_xt.GetNodeForID(Add(-1, "Idle")).TreeHasSessions);
        }

        [Fact]
        public void NodesAreCreatedAsProjectsChildsAndListEntries()
        {
            // AddProject stores the created node and fills in its AutoID.
            Node project = _xt.CreateNode("Created");
            Ok(new XTRoot().Nodes.AddProject(project));
            Assert.True(project.AutoID > 0);

            var child = new Node();
            child.Title = "First";
            Ok(project.AddChild(child));
            Ok(project.Childs.Add(_xt.CreateNode("Second")));

            // Titles are sorted before comparing, so the check does not rest on the order the
            // children come back in.
            Assert.Equal(new[] { "First", "Second" }, _xt.GetNodeForID(project.AutoID).Childs.Cast<Node>().Select(n => n.Title).OrderBy(t => t));
            Assert.Equal(project.AutoID, Tree.GetPackageLists(child.AutoID).Node.ParentID);
            Assert.Contains(Tree.GetProjects(true), p => p.AutoID == project.AutoID);
        }

        [Fact]
        public void NodeIsEditedWithItsUserFieldsOnlyInEditMode()
        {
            int id = Add(-1, "Edit");
            Node node = _xt.GetNodeForID(id);
            // Outside Edit, setting a property throws a COMException.
            Assert.Throws<COMException>(() => node.Description = "browsing");

            Ok(node.Edit());
            node.Description = "edited";
            node.DebitHours = 8;
            // A user field set by name is read back below by index 1.
            node["ArticleNr"] = "A-1";
            Ok(node.Post());

            Assert.Equal("edited", Tree.GetPackageLists(id).Node.Description);
            Assert.Equal(8, Tree.GetPackageLists(id).Node.DebitHours);
            Assert.Equal("A-1", _xt.GetNodeForID(id)[1]);
        }

        [Fact]
        public void NodesAreMovedCopiedAndDeleted()
        {
            int project = Add(-1, "Moves");
            int a = Add(project, "A");
            int b = Add(project, "B");
            Node nodeB = _xt.GetNodeForID(b);
            Ok(nodeB.MoveTo(_xt.GetNodeForID(a)));
            Assert.Equal(a, Tree.GetPackageLists(b).Node.ParentID);
            // SetParent puts B back under the project, so the project's children are again A and
            // B.
            nodeB.SetParent(_xt.GetNodeForID(project));
            Assert.Equal(project, Tree.GetPackageLists(b).Node.ParentID);

            Node copy = null;
            // The copy comes back through the ref argument with a new AutoID under the same
            // parent, giving the project three children: A, B and the copy.
            Ok(_xt.GetNodeForID(a).CopyNode(ref copy));
            Assert.NotEqual(a, copy.AutoID);
            Assert.Equal(3, _xt.GetNodeForID(project).Childs.Count);

            Ok(copy.Delete());
            Assert.Equal(new[] { a, b }, _xt.GetNodeForID(project).Childs.Cast<Node>().Select(n => n.AutoID).OrderBy(i => i));
        }

        [Fact]
        public void NodeIsSetToFullProgressFinishedAndReactivated()
        {
            int id = Add(-1, "Finish");
            // SetFullProgress marks the node finished; SetFinish then sets the server's Actual
            // flag to the opposite of its argument.
            _xt.GetNodeForID(id).SetFullProgress();
            Assert.True(_xt.GetNodeForID(id).Finished);

            Ok(_xt.GetNodeForID(id).SetFinish(true));
            Assert.False(Tree.GetPackageLists(id).Node.Actual);
            Ok(_xt.GetNodeForID(id).SetFinish(false));
            Assert.True(Tree.GetPackageLists(id).Node.Actual);
        }

        [Fact]
        public void CustomerPersonInChargeAndGroupAreLinked()
        {
            var staff = CurrentServer.Instance().EmployeeMethods;
            int employee = staff.AddEmployee2(new EmployeeData { Login = "pic", SurName = "Charge", FirstName = "P", HoursPerDay = 8 }, new System.Collections.Generic.List<WageData>());
            staff.CreateGroup(new GroupData { Name = "Crew", Description = "", Memo = "" });
            CurrentServer.Instance().CustomerMethods.AddCustomer(new CustomerData { Title = "ACME" }, new System.Collections.Generic.List<WageData>());
            CurrentServer.Instance().CustomerMethods.AddCustomer(new CustomerData { Title = "Globex" }, new System.Collections.Generic.List<WageData>());
            // Staff, group and customers were added on the server directly; RefreshLists reloads
            // the lists so the root made next finds them by name.
            VMTools.Default.RefreshLists();
            var xt = new XTRoot();

            int id = Add(-1, "Links");
            var node = _xt.GetNodeForID(id);
            Ok(node.SetCustomer(xt.Customers["ACME"]));
            Assert.Equal("ACME", Tree.GetPackageLists(id).Customer.Title);
            Assert.Equal("ACME", node.Customer.Name);
            // A second SetCustomer replaces the first customer.
            Ok(node.SetCustomer(xt.Customers["Globex"]));
            Assert.Equal("Globex", node.Customer.Name);
            Ok(_xt.GetNodeForID(id).LinkPIC(xt.Employees["pic"]));
            Assert.Equal(new[] { employee }, Tree.GetPackageLists(id).Employees.Select(e => e.AutoID));
            Ok(_xt.GetNodeForID(id).LinkGroup(xt.Groups["Crew"]));
            Assert.Equal("Crew", Tree.GetPackageLists(id).Groups.Single().Name);
            // RemovePIC takes the linked employee off again, leaving the node with no employees.
            Ok(_xt.GetNodeForID(id).RemovePIC(xt.Employees["pic"]));
            Assert.Empty(Tree.GetPackageLists(id).Employees);
            // Linking a contact to a node is answered with error number 42.
            Assert.Equal(42, _xt.GetNodeForID(id).LinkContact(new Contact()).ErrNo);
        }
    }
}
