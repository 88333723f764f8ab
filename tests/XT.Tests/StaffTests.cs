/*
 * Exercises employees, wages, groups, access rights and customers through the employee and
 * customer interfaces of a logged-in core client, including undoing deletes and adds. Each test
 * adds its own uniquely named employee, group or customer, because all of them run on the
 * fixture's shared database. Results are read back through a second call rather than taken from
 * the object that was sent.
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
    /// Employees, groups, access rights and customers through EmployeeClient and CustomerClient
    /// </summary>
    public class StaffTests : IClassFixture<CoreFixture>
    {
        private readonly CoreClient _client;
        private readonly IEmployeeMethods _staff;

        public StaffTests(CoreFixture core)
        {
            _client = core.Login();
            _staff = _client.GetEmployeeMethods();
        }

        public static int AddEmployee(IEmployeeMethods staff, string login, params WageData[] wages)
        {
            // The surname is the login in upper case; the contact infos are empty. Returns the new
            // employee's ID.
            return staff.AddEmployee2(new EmployeeData { Login = login, SurName = login.ToUpper(), FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo() }, wages.ToList());
        }

        private static WageData Wage(decimal intern, int year)
        {
            // A wage for one calendar year, with the external rate twice the internal one: 40
            // gives 80.
            return new WageData { WageIntern = intern, WageExtern = intern * 2, ValidFrom = new DateTime(year, 1, 1), ValidUntil = new DateTime(year, 12, 31) };
        }

        [Fact]
        public void EmployeesAreAddedEditedWithWagesAndDeleted()
        {
            int id = AddEmployee(_staff, "bert", Wage(40, 2026));
            Assert.Contains(_staff.GetEmployeeList(), e => e.AutoID == id && e.Login == "bert");
            Assert.Equal(40, _staff.GetEmployeeWages(id).Single().WageIntern);

            var bert = _staff.GetEmployee(id);
            bert.Department = "Sales";
            // EditEmployee2 replaces the wage list. Sending the old year plus a new one leaves two
            // periods, 40 and 45 when ordered by start.
            _staff.EditEmployee2(bert, new List<WageData> { Wage(40, 2026), Wage(45, 2027) });
            Assert.Equal("Sales", _staff.GetEmployee(id).Department);
            Assert.Equal(new decimal?[] { 40, 45 }, _staff.GetEmployeeWages(id).OrderBy(w => w.ValidFrom).Select(w => w.WageIntern));

#pragma warning disable CS0618
            bert.Remark = "edited without wages";
            // The obsolete EditEmployee takes no wages; a count of 2 afterwards shows it leaves
            // the stored wages untouched.
            _staff.EditEmployee(bert);
#pragma warning restore CS0618
            Assert.Equal(2, _staff.GetEmployeeWages(id).Count);

            _staff.DeleteEmployee(id);
            Assert.DoesNotContain(_staff.GetEmployeeList(), e => e.AutoID == id);
            // After undoing the delete, the employee is found again by login rather than by the
            // old ID, and both wages come back with it.
            _client.UndoLastCommand(SharedConst.ACTION_EMPLOYEEDEL);
            int restored = _staff.GetEmployeeList().Single(e => e.Login == "bert").AutoID;
            Assert.Equal(2, _staff.GetEmployeeWages(restored).Count);
        }

        [Fact]
        public void UndoneDeleteIsReadBackWithItsGroup()
        {
            int id = AddEmployee(_staff, "ida");
            int group = _staff.CreateGroup(new GroupData { Name = "Undo", Description = "", Memo = "" });
            // Membership is set before the delete. After the undo, the group lists the restored
            // employee, so the link is rebuilt along with the row.
            _staff.SetGroupEmployees(group, new[] { id });
            _staff.DeleteEmployee(id);
            _client.UndoLastCommand(SharedConst.ACTION_EMPLOYEEDEL);
            int restored = _staff.GetEmployeeList().Single(e => e.Login == "ida").AutoID;
            Assert.Equal("IDA", _staff.GetEmployee(restored).SurName);
            Assert.Equal(restored, _staff.GetGroupEmployees(group).Single().AutoID);
        }

        [Fact]
        public void NewEmployeeIsAddedWithItsGroups()
        {
            int group = _staff.CreateGroup(new GroupData { Name = "Joined", Description = "", Memo = "" });
            var jon = new EmployeeData { Login = "jon", SurName = "JON", FirstName = "F" };
            // GroupIDs is extended with Concat and assigned back. AddEmployee2 then joins the new
            // employee to that group.
            jon.GroupIDs = jon.GroupIDs.Concat(new[] { group });
            int id = _staff.AddEmployee2(jon, new List<WageData>());
            Assert.Equal(id, _staff.GetGroupEmployees(group).Single().AutoID);
            // Undoing the add also removes the group link.
            _client.UndoLastCommand(SharedConst.ACTION_EMPLOYEEADD);
            Assert.Empty(_staff.GetGroupEmployees(group));
        }

        [Fact]
        public void EmployeeOnANodeIsNotDeletedUntilRemovedFromNodes()
        {
            int id = AddEmployee(_staff, "carl");
            var tree = _client.GetPackageMethods();
            int project = PackageTreeTests.Add(tree, -1, "Staffed");
            var lists = tree.GetPackageLists(project);
            // Assigning the employee to the project node makes the delete below fail with an
            // ApplicationException or a subclass of it.
            tree.SetPackageEmployees(lists.Node, new List<EmployeeData> { _staff.GetEmployee(id) });
            Assert.Contains(tree.GetPackageLists(project).Employees, e => e.AutoID == id);

            Assert.ThrowsAny<ApplicationException>(() => _staff.DeleteEmployee(id));
            // Removes the employee from the node, after which the same delete goes through.
            _staff.RemoveFromNodes(id, true);
            Assert.DoesNotContain(tree.GetPackageLists(project).Employees, e => e.AutoID == id);
            _staff.DeleteEmployee(id);
        }

        [Fact]
        public void GroupsAreCreatedEditedFilledAndDeleted()
        {
            int anna = AddEmployee(_staff, "dora");
            int id = _staff.CreateGroup(new GroupData { Name = "Developers", Description = "dev", Memo = "" });
            _staff.SetGroupEmployees(id, new[] { anna });
            Assert.Equal(anna, _staff.GetGroupEmployees(id).Single().AutoID);

            var group = _staff.GetGroups().Single(g => g.AutoID == id);
            group.Name = "Engineers";
            _staff.EditGroup(group);
            Assert.Equal("Engineers", _staff.GetGroups().Single(g => g.AutoID == id).Name);
            // The member's own lists show the renamed group.
            Assert.Contains(_staff.GetEmployeeLists(anna).Groups, g => g.AutoID == id);

            _staff.DeleteGroup(id);
            Assert.DoesNotContain(_staff.GetGroups(), g => g.AutoID == id);
        }

        [Fact]
        public void AccessRightsAreSetAndReadBack()
        {
            int id = AddEmployee(_staff, "emil");
            var global = _staff.GetEmployeeGlobalAccess(id);
            Assert.False(global.HasCostAccess);
            global.HasCostAccess = true;
            _staff.SetEmployeeGlobalAccess(id, global);
            Assert.True(_staff.GetEmployeeGlobalAccess(id).HasCostAccess);
            // the log's before-image holds the employee's former rights, not the supervisor's
            var filter = _client.GetFilterOptions();
            filter.StartTime = DateTime.Now.AddHours(-1);
            filter.EndTime = DateTime.Now.AddHours(1);
            filter.ActionIDs = new List<int> { SharedConst.ACTION_CHANGEACCESS };
            // The filter spans an hour either side of now and only access changes. The entry with
            // the highest AutoID is the one just written, and its before-image is XML.
            Assert.Contains("<HasCostAccess>false</HasCostAccess>", _client.GetLogEntries(filter).OrderBy(l => l.AutoID).Last().DataBefore);

            var sessions = _staff.GetEmployeeSessionAccess(id);
            sessions.HasEditAccess = true;
            // Edit access and a disabled first column are stored together and read back in one
            // call.
            sessions.Columns.First().Enabled = false;
            _staff.SetEmployeeSessionAccess(id, sessions);
            var read = _staff.GetEmployeeSessionAccess(id);
            Assert.True(read.HasEditAccess);
            Assert.False(read.Columns.First().Enabled);

            int project = PackageTreeTests.Add(_client.GetPackageMethods(), -1, "Rights");
            // Node rights are held per employee and node. After read access is set, the node's own
            // access list shows it for this employee too.
            var node = _staff.GetEmployeeNodeAccess(id, project);
            node.HasReadAccess = true;
            _staff.SetEmployeeNodeAccess(id, project, node);
            Assert.True(_staff.GetEmployeeNodeAccess(id, project).HasReadAccess);
            Assert.Contains(_client.GetPackageMethods().GetNodeAccessList(project), a => a.UserID == id && a.HasReadAccess);
        }

        [Fact]
        public void CustomersAreAddedEditedWithWagesAndDeleted()
        {
            var customers = _client.GetCustomerMethods();
            // The customer starts with one yearly wage; EditCustomer replaces it, leaving only the
            // rate of 90.
            int id = customers.AddCustomer(new CustomerData { Title = "ACME", Place = "Berlin" }, new[] { Wage(80, 2026) });
            Assert.Contains(customers.GetCustomers(), c => c.AutoID == id && c.Title == "ACME");
            Assert.Equal(80, customers.GetCustomerWages(id).Single().WageIntern);

            var acme = customers.GetCustomers().Single(c => c.AutoID == id);
            acme.Place = "Hamburg";
            customers.EditCustomer(acme, new[] { Wage(90, 2026) });
            Assert.Equal("Hamburg", customers.GetCustomers().Single(c => c.AutoID == id).Place);
            Assert.Equal(90, customers.GetCustomerWages(id).Single().WageIntern);
            // a rate left blank is read back as blank, not as 0
            var blank = Wage(95, 2026);
            blank.WageExtern = null;
            customers.EditCustomer(acme, new[] { blank });
            Assert.Null(customers.GetCustomerWages(id).Single().WageExtern);

            // Once deleted, the customer no longer appears in the list.
            customers.DeleteCustomer(id);
            Assert.DoesNotContain(customers.GetCustomers(), c => c.AutoID == id);
        }
    }
}
