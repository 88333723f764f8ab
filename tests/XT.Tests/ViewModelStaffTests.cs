/*
 * Runs employee, group and customer commands through UIApplication.ExecuteCommand and checks the
 * lists VMTools.Default keeps, the backend and the undo stack of UIApplication. The create
 * commands fill AutoID into the data object passed in, and later steps use it to find the item.
 * Deletes and group membership are undone through ViewModelFixture.Undo and checked by the action
 * number it returns; the last test clears the stack and checks that undo takes the newest command
 * first and that GetLastCommandHeader follows it.
 */
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTViewModel;
using XTViewModel.VMCommand;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// View models: employees, groups and customers as the employee and customer windows run them,
    /// and the undo stack of UIApplication
    /// </summary>
    public class ViewModelStaffTests : IClassFixture<ViewModelFixture>
    {
        /// <summary>
        /// Unused: the fixture matters only in that xUnit builds it before the class's tests,
        /// resetting the static backend they reach.
        /// </summary>
        public ViewModelStaffTests(ViewModelFixture core)
        {
        }

        /// <summary>
        /// SurName is the login upper-cased; the contact objects are set to empty instances instead
        /// of being left null.
        /// </summary>
        private static EmployeeData NewEmployee(string login)
        {
            return new EmployeeData { Login = login, SurName = login.ToUpper(), FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo() };
        }

        [Fact]
        public void EmployeesAreCreatedEditedRemovedFromNodesAndDeleted()
        {
            var bert = NewEmployee("bert");
            UIApplication.ExecuteCommand(new EmployeeCreateCommandUI(bert, new List<WageData> { InterfaceTools.GetNewDefaultWage() }));
            Assert.Contains(VMTools.Default.AllEmployees, e => e.Employee.AutoID == bert.AutoID);

            // The stored copy is reloaded so the edit goes out on the employee as the list holds
            // it.
            bert = VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == bert.AutoID).Employee;
            bert.Department = "Sales";
            UIApplication.ExecuteCommand(new EmployeeEditCommandUI(bert, new List<WageData> { InterfaceTools.GetNewDefaultWage() }));
            Assert.Equal("Sales", VMTools.Default.ActiveEmployees.Single(e => e.Employee.AutoID == bert.AutoID).Employee.Department);

            UINode project = ViewModelFixture.Create(null, "Staffed");
            // Employees are assigned to a node through a package edit of that node.
            project.ListData.Employees = new List<EmployeeData> { bert };
            UIApplication.ExecuteCommand(new PackageEditCommandUI(project, false, false));
            Assert.Single(project.ListData.Employees);
            // Removal goes by employee ID; the project must be refreshed before its employee list
            // shows it.
            UIApplication.ExecuteCommand(new EmployeeRemoveFromNodesCommandUI(bert.AutoID, true));
            project.Refresh();
            Assert.Empty(project.ListData.Employees);

            UIApplication.ExecuteCommand(new EmployeeDeleteCommandUI(bert));
            Assert.DoesNotContain(VMTools.Default.EmployeeList, e => e.Employee.Login == "bert");
            // After undo the employee is looked for by login, not by AutoID.
            Assert.Equal(SharedConst.ACTION_EMPLOYEEDEL, ViewModelFixture.Undo());
            Assert.Contains(VMTools.Default.EmployeeList, e => e.Employee.Login == "bert");
        }

        [Fact]
        public void GroupsAreCreatedFilledEditedAndDeleted()
        {
            var dora = NewEmployee("dora");
            // Dora gets no wages.
            UIApplication.ExecuteCommand(new EmployeeCreateCommandUI(dora, new List<WageData>()));
            var group = new GroupData { Name = "Developers", Description = "dev", Memo = "" };
            UIApplication.ExecuteCommand(new GroupCreateCommandUI(group));
            Assert.Contains(VMTools.Default.Groups, g => g.Group.AutoID == group.AutoID);

            UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(group, new[] { dora }));
            Assert.Equal("Developers", VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == dora.AutoID).GroupsText);
            // undo takes the membership back in the loaded employees too
            Assert.Equal(SharedConst.ACTION_GROUPSETEMPLOYEES, ViewModelFixture.Undo());
            Assert.Equal(string.Empty, VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == dora.AutoID).GroupsText);
            // Undo also empties EmployeeIDs of the GroupData object handed to the command.
            Assert.Empty(group.EmployeeIDs);
            // Membership is set again so the rename below can be checked to keep it.
            UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(group, new[] { dora }));

            group.Name = "Engineers";
            UIApplication.ExecuteCommand(new GroupEditCommandUI(group));
            UIGroup engineers = VMTools.Default.Groups.Single(g => g.Group.AutoID == group.AutoID);
            Assert.Equal("Engineers", engineers.Group.Name);
            Assert.Contains("dora", engineers.EmployeesText);
            Assert.Contains(dora.AutoID, engineers.Group.EmployeeIDs);

            UIApplication.ExecuteCommand(new GroupDeleteCommandUI(group));
            Assert.DoesNotContain(VMTools.Default.Groups, g => g.Group.AutoID == group.AutoID);
        }

        [Fact]
        public void CustomersAreAddedEditedWithWagesAndDeleted()
        {
            var acme = new CustomerData { Title = "ACME", Place = "Berlin" };
            UIApplication.ExecuteCommand(new CustomerAddCommandUI(acme, new[] { InterfaceTools.GetNewDefaultWage() }));
            Assert.Contains(VMTools.Default.Customers, c => c.AutoID == acme.AutoID && c.Title == "ACME");

            acme.Place = "Hamburg";
            // One wage spanning MINDATE to MAXDATE; its WageIntern of 90 is read back straight
            // from the backend's customer methods below.
            var wages = new WageList(new[] { new WageData { WageIntern = 90, WageExtern = 120, ValidFrom = SharedConst.MINDATE, ValidUntil = SharedConst.MAXDATE } });
            UIApplication.ExecuteCommand(new CustomerEditCommandUI(acme, wages));
            // The customer list is reloaded before the edited place is read.
            VMTools.Default.RefreshCustomers();
            Assert.Equal("Hamburg", VMTools.Default.Customers.Single(c => c.AutoID == acme.AutoID).Place);
            Assert.Equal(90, CurrentBackend.CurrentServer.Instance().CustomerMethods.GetCustomerWages(acme.AutoID).Single().WageIntern);

            UIApplication.ExecuteCommand(new CustomerDeleteCommandUI(acme));
            Assert.DoesNotContain(VMTools.Default.Customers, c => c.AutoID == acme.AutoID);
            Assert.Equal(SharedConst.ACTION_CUSTOMERDEL, ViewModelFixture.Undo());
            Assert.Contains(VMTools.Default.Customers, c => c.Title == "ACME");
        }

        [Fact]
        public void CommandsAreUndoneLastFirstThroughUIApplication()
        {
            // With the stack emptied, Undo returns -1.
            ViewModelFixture.ClearUndoStack();
            Assert.Equal(-1, ViewModelFixture.Undo());
            UIApplication.ExecuteCommand(new CustomerAddCommandUI(new CustomerData { Title = "First" }, new WageData[0]));
            UIApplication.ExecuteCommand(new GroupCreateCommandUI(new GroupData { Name = "Second", Description = "", Memo = "" }));
            // The header names the newest command; after each undo it moves to the one below, and
            // to an empty string once the stack is empty.
            Assert.Equal(CommonStrings.Strings.Header_GroupCreate, UIApplication.GetLastCommandHeader());

            Assert.Equal(SharedConst.ACTION_GROUPCREATE, ViewModelFixture.Undo());
            Assert.DoesNotContain(VMTools.Default.Groups, g => g.Group.Name == "Second");
            Assert.Equal(CommonStrings.Strings.Header_CustomerAdd, UIApplication.GetLastCommandHeader());
            Assert.Equal(SharedConst.ACTION_CUSTOMERADD, ViewModelFixture.Undo());
            Assert.DoesNotContain(VMTools.Default.Customers, c => c.Title == "First");
            Assert.Equal(string.Empty, UIApplication.GetLastCommandHeader());
        }
    }
}
