/*
 * Exercises package commands through the package methods of a CoreClient session. After each
 * command the test checks the stored node through a fresh read, and often checks that the client's
 * last command header names that command. UndoLastCommand takes the action constant of the command
 * it reverts. The Add helper creates a package and returns its ID, and Node reads the stored node
 * again on each call. As a result, assertions see what the server holds and not an object the test
 * changed itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Package commands through PackageClient, and the undo of the last command
    /// </summary>
    public class PackageCommandTests : IClassFixture<CoreFixture>
    {
        private readonly CoreClient _client;
        private readonly IPackageMethods _tree;

        public PackageCommandTests(CoreFixture core)
        {
            _client = core.Login();
            _tree = _client.GetPackageMethods();
        }

        /// <summary>
        /// parentID -1 creates a project; any other value adds a sub-package under that node.
        /// </summary>
        private int Add(int parentID, string caption)
        {
            return PackageTreeTests.Add(_tree, parentID, caption);
        }

        /// <summary>
        /// Reads the node from the server on every call, so each assertion sees the stored state.
        /// </summary>
        private PackageData Node(int id)
        {
            return _tree.GetPackageLists(id).Node;
        }

        [Fact]
        public void ProjectAndSubPackageAreCreatedAndTheAddIsUndone()
        {
            int project = Add(-1, "Create");
            int child = Add(project, "Sub");
            Assert.Equal(project, Node(child).ParentID);
            // "sub" differs from the existing "Sub" only in case and is still refused as a
            // duplicate caption.
            Assert.Throws<ApplicationException>(() => Add(project, "sub"));

            Assert.Equal(CommonStrings.Strings.Header_PackageAdd, _client.GetLastCommandHeader());
            // Undoing the create removes only the last added package, the child; the project
            // itself is still read on the next line.
            _client.UndoLastCommand(SharedConst.ACTION_CREATEPACKAGE);
            Assert.Empty(_tree.GetNodes(Node(project), true));
        }

        [Fact]
        public void PackageIsEditedWithEmployeesGroupsResponsibleAndWages()
        {
            int project = Add(-1, "Edit");
            var staff = _client.GetEmployeeMethods();
            int emp = StaffTests.AddEmployee(staff, "edith");
            int group = staff.CreateGroup(new GroupData { Name = "Editors", Description = "", Memo = "" });

            // Node fields and the employee, group and wage lists are changed on one PackageLists
            // and stored together by a single EditPackage call.
            var lists = _tree.GetPackageLists(project);
            lists.Node.Description = "changed";
            lists.Node.ResponsibleID = emp;
            lists.Node.DebitHours = 12;
            lists.Employees = new List<EmployeeData> { staff.GetEmployee(emp) };
            lists.Groups = staff.GetGroups().Where(g => g.AutoID == group).ToList();
            // The wage is valid over the whole range from MINDATE to MAXDATE.
            lists.Wages = new List<WageData> { new WageData { WageIntern = 30, WageExtern = 60, ValidFrom = SharedConst.MINDATE, ValidUntil = SharedConst.MAXDATE } };
            _tree.EditPackage(lists.Node, lists);

            var read = _tree.GetPackageLists(project);
            Assert.Equal("changed", read.Node.Description);
            Assert.Equal(emp, read.Node.ResponsibleID);
            Assert.Equal(12, read.Node.DebitHours);
            Assert.Equal(emp, read.Employees.Single().AutoID);
            Assert.Equal(group, read.Groups.Single().AutoID);
            Assert.Equal(30, read.Wages.Single().WageIntern);
            Assert.Equal(CommonStrings.Strings.Header_EditNode, _client.GetLastCommandHeader());

            // Undoing the edit restores the state before it, so the group list is empty again.
            _client.UndoLastCommand(SharedConst.ACTION_EDITNODE);
            Assert.Empty(_tree.GetPackageLists(project).Groups);
        }

        [Fact]
        public void PackagesAreMovedCopiedAndDeleted()
        {
            int a = Add(-1, "Source");
            int b = Add(-1, "Target");
            // Added directly with offered billing and 5 offered hours, so the move can show that
            // those hours leave the source.
            int moved = _tree.AddPackage(a, new PackageData { Caption = "Moved", Actual = true, Billtype = BillType.Offered, OfferedHours = 5 }, PackageTreeTests.NewLists());
            Add(moved, "Inner");

            _tree.MovePackage(b, Node(moved), false);
            Assert.Equal(b, Node(moved).ParentID);
            // the source, left without children, keeps no offered hours
            Assert.Equal(0, Node(a).OfferedHours);
            Assert.Equal(CommonStrings.Strings.Header_MovePackage, _client.GetLastCommandHeader());

            // Copies the moved package back under Source; the copy brings its child Inner with it.
            int copy = _tree.CopyPackage(a, moved, false);
            Assert.Equal("Inner", _tree.GetNodes(Node(copy), true).Single().Caption);
            Assert.Equal(CommonStrings.Strings.Header_CopyNode, _client.GetLastCommandHeader());

            // Deleting the copy empties Source, and undoing the delete brings the copy back as
            // Source's only child.
            _tree.DeletePackage(copy);
            Assert.Empty(_tree.GetNodes(Node(a), true));
            Assert.Equal(CommonStrings.Strings.Header_DeleteNode, _client.GetLastCommandHeader());
            _client.UndoLastCommand(SharedConst.ACTION_DELETENODE);
            Assert.Single(_tree.GetNodes(Node(a), true));
        }

        [Fact]
        public void DatesEmployeesCustomerAndWagesAreBequeathed()
        {
            int project = Add(-1, "Bequeath");
            int child = Add(project, "Heir");
            var staff = _client.GetEmployeeMethods();
            int emp = StaffTests.AddEmployee(staff, "erbin");
            // AddCustomer returns the new customer's ID; no wages are given.
            int customer = _client.GetCustomerMethods().AddCustomer(new CustomerData { Title = "Heirs Ltd" }, new WageData[0]);

            var lists = _tree.GetPackageLists(project);
            lists.Node.StartDate = new DateTime(2026, 1, 1);
            lists.Node.TargetDate = new DateTime(2026, 6, 30);
            lists.Employees = new List<EmployeeData> { staff.GetEmployee(emp) };
            lists.Customer = _client.GetCustomerMethods().GetCustomers().Single(c => c.AutoID == customer);
            lists.Wages = new List<WageData> { new WageData { WageIntern = 50, WageExtern = 70, ValidFrom = SharedConst.MINDATE, ValidUntil = SharedConst.MAXDATE } };
            _tree.EditPackage(lists.Node, lists);

            // Each call passes one kind of value from the project down to its sub-package; the
            // assertions check that Heir received the target date, the employee, the customer and
            // the wage.
            _tree.BequeathDates(project);
            _tree.BequeathEmployees(project);
            _tree.BequeathCustomer(project);
            _tree.BequeathWages(project);
            var heir = _tree.GetPackageLists(child);
            Assert.Equal(new DateTime(2026, 6, 30), heir.Node.TargetDate);
            Assert.Equal(emp, heir.Employees.Single().AutoID);
            Assert.Equal(customer, heir.Customer.AutoID);
            Assert.Equal(50, heir.Wages.Single().WageIntern);
        }

        [Fact]
        public void DatesAreAdjustedAndDebitValuesCalculated()
        {
            int project = Add(-1, "Calc");
            int child = Add(project, "Part");
            var lists = _tree.GetPackageLists(child);
            lists.Node.StartDate = new DateTime(2026, 2, 1);
            lists.Node.TargetDate = new DateTime(2026, 9, 30);
            lists.Node.DebitHours = 7;
            _tree.EditPackage(lists.Node, lists);

            // AdjustDates moves the project's target date out to that of its child.
            _tree.AdjustDates(project);
            Assert.Equal(new DateTime(2026, 9, 30), Node(project).TargetDate);
            // The project takes its debit hours from its children; its only child has 7, so the
            // project ends up with 7.
            _tree.CalcDebitValues(project, false);
            Assert.Equal(7, Node(project).DebitHours);
        }

        [Fact]
        public void StateProgressFinishAndReactivate()
        {
            int project = Add(-1, "States");
            int child = Add(project, "Task");
            // State and progress are set on the child alone and read back from the server.
            _tree.SetState(child, NodeState.nsCritical);
            Assert.Equal(NodeState.nsCritical, Node(child).NodeState);
            _tree.SetNodeProgress(child, 100);
            Assert.Equal(100, Node(child).Progress);

            // Finishing with true makes the node inactive (Actual false); calling it with false
            // makes it active again.
            _tree.FinishNode(child, true);
            Assert.False(Node(child).Actual);
            _tree.FinishNode(child, false);
            Assert.True(Node(child).Actual);
        }
    }
}
