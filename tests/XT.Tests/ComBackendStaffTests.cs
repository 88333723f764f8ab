/*
 * Drives the COM root object's staff collections against the in-process server. A test adds an
 * object through a collection of the fixture's logged-in root and finds it again through a fresh
 * root. It changes the object between Edit and Post, then deletes it, checking each step on the
 * server through the employee, customer and package methods of CurrentServer. The calendar tests
 * add their own employee first, because hours are booked per employee and day.
 */
using System;
using System.Linq;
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
    /// COM backend: employees, groups, customers, cost categories, the work calendar and the local
    /// contacts over WCF against the server stand-in. A new root object reads the lists anew.
    /// </summary>
    public class ComBackendStaffTests : IClassFixture<ComBackendFixture>
    {
        private readonly XTRoot _xt;

        public ComBackendStaffTests(ComBackendFixture fixture)
        {
            _xt = fixture.Xt;
        }

        /// <summary>
        /// Server-side view read straight through the connector, so the checks do not pass through
        /// the COM objects under test.
        /// </summary>
        private static IEmployeeMethods Staff => CurrentServer.Instance().EmployeeMethods;

        /// <summary>
        /// The eight-hour day and ten vacation days set here are the figures the calendar tests
        /// compute with; the returned copy is read back from a fresh root and carries the server's
        /// AutoID.
        /// </summary>
        private Employee AddEmployee(string login)
        {
            var employee = new Employee();
            employee.LoginName = login;
            employee.SurName = login + "son";
            employee.PreName = "Pat";
            employee.HoursPerDay = 8;
            employee.VacationAccount = 10;
            Ok(_xt.Employees.AddEmployee(employee));
            return new XTRoot().Employees[login];
        }

        [Fact]
        public void EmployeesAreAddedFoundEditedAndDeleted()
        {
            Employee stored = AddEmployee("jdoe");
            Assert.Equal("jdoe", Staff.GetEmployee(stored.AutoID).Login);
            // The indexer also finds the employee by surname, here the login with "son" appended
            // in AddEmployee.
            Assert.Equal(stored.AutoID, new XTRoot().Employees["jdoeson"].AutoID);

            // Properties are changed only between Edit and Post; Post sends them to the server.
            Ok(stored.Edit());
            stored.Remark = "Test remark";
            stored.Department = "Sales";
            stored.PersonalPostalcode = "12345";
            stored.PersonalPlace = "Springfield";
            Ok(stored.Post());
            Assert.Equal("Sales", Staff.GetEmployee(stored.AutoID).Department);
            // The personal postcode lands in the server's private contact, and the place reads
            // back unchanged through a fresh root.
            Assert.Equal(new[] { "12345", "Springfield" }, new[] { Staff.GetEmployee(stored.AutoID).ContactPrivate.PostalCode, new XTRoot().Employees["jdoe"].PersonalPlace });
            Assert.Equal("Test remark", new XTRoot().Employees["jdoe"].Remark);

            Ok(new XTRoot().Employees["jdoe"].Delete());
            // After the delete the indexer answers null rather than throwing.
            Assert.Null(new XTRoot().Employees["jdoe"]);
        }

        [Fact]
        public void GroupsAreAddedGivenMembersEditedAndDeleted()
        {
            Employee member = AddEmployee("member");
            var group = new Group();
            group.Name = "Team";
            group.Description = "";
            group.Remark = "";
            Ok(_xt.Groups.AddGroup(group));

            Group stored = new XTRoot().Groups["Team"];
            // Membership is stored on the server as the group's list of employee IDs, here exactly
            // the one member's AutoID.
            Ok(stored.AddMember(member));
            Assert.Equal(new[] { member.AutoID }, Staff.GetGroups().Single(g => g.Name == "Team").EmployeeIDs);
            Assert.Equal("member", new XTRoot().Groups["Team"].Members[0].LoginName);
            Ok(stored.RemoveMember(member));
            Assert.Empty(Staff.GetGroups().Single(g => g.Name == "Team").EmployeeIDs);

            Ok(stored.Edit());
            stored.Description = "the team";
            Ok(stored.Post());
            Assert.Equal("the team", Staff.GetGroups().Single(g => g.Name == "Team").Description);
            Ok(new XTRoot().Groups.DeleteGroup(new XTRoot().Groups["Team"]));
            Assert.DoesNotContain(Staff.GetGroups(), g => g.Name == "Team");
        }

        [Fact]
        public void CustomersAreAddedEditedAndDeleted()
        {
            var customer = new Customer();
            customer.Name = "ACME";
            customer.Place = "Springfield";
            Ok(_xt.Customers.AddCustomer(customer));

            // The COM Name is the server's Title, which the checks below select by.
            Customer stored = new XTRoot().Customers["ACME"];
            Ok(stored.Edit());
            stored.Phone = "555-0100";
            Ok(stored.Post());
            var customers = CurrentServer.Instance().CustomerMethods;
            Assert.Equal("555-0100", customers.GetCustomers().Single(c => c.Title == "ACME").Phone);

            Ok(new XTRoot().Customers["ACME"].Delete());
            Assert.DoesNotContain(customers.GetCustomers(), c => c.Title == "ACME");
        }

        [Fact]
        public void CostCategoriesAreAddedEditedAndDeleted()
        {
            var category = new CostCategory();
            category.Name = "Travel";
            category.Offset = 0.19;
            category.Description = "";
            category.Memo = "";
            Ok(_xt.CostCategories.AddCategory(category));

            CostCategory stored = new XTRoot().CostCategories["Travel"];
            // Offset is a floating-point value, so 0.19 is compared after the round trip to six
            // decimal places.
            Assert.Equal(0.19, stored.Offset, 6);
            Ok(stored.Edit());
            stored.Description = "trips";
            Ok(stored.Post());
            // Cost categories are served by the package methods.
            Assert.Equal("trips", CurrentServer.Instance().PackageMethods.GetCostCategories().Single(c => c.Name == "Travel").Description);

            Ok(new XTRoot().CostCategories.DeleteCategory(new XTRoot().CostCategories["Travel"]));
            Assert.DoesNotContain(CurrentServer.Instance().PackageMethods.GetCostCategories(), c => c.Name == "Travel");
        }

        [Fact]
        public void ObjectsJustAddedAreEditedAndPostedOnce()
        {
            var employee = new Employee { LoginName = "fresh", SurName = "Fresh", PreName = "F", HoursPerDay = 8 };
            var group = new Group { Name = "Fresh", Description = "", Remark = "" };
            var customer = new Customer { Name = "Fresh" };
            var category = new CostCategory { Name = "Fresh", Description = "", Memo = "" };
            var type = new AttachmentType { Name = "Fresh", Description = "", Memo = "", Suffixes = "fr" };
            Ok(_xt.Employees.AddEmployee(employee));
            Ok(_xt.Groups.AddGroup(group));
            Ok(_xt.Customers.AddCustomer(customer));
            Ok(_xt.CostCategories.AddCategory(category));
            Ok(_xt.AttachmentTypes.AddCategory(type));
            // The instances handed to Add are used as they are, not re-read, so Edit and Post must
            // work on the objects the add filled in.
            foreach (BaseObject added in new BaseObject[] { employee, group, customer, type })
            {
                Ok(added.Edit());
                Ok(added.Post());
            }
            Ok(group.AddMember(employee));
            // Deleting an employee that is still a group member must succeed.
            Ok(employee.Delete());
            // the add brings no AutoID back (AddCostCategory returns nothing), so only no second row is checked
            category.Edit();
            category.Post();
            Assert.Single(Staff.GetGroups(), g => g.Name == "Fresh");
            Assert.Single(CurrentServer.Instance().CustomerMethods.GetCustomers(), c => c.Title == "Fresh");
            Assert.Single(CurrentServer.Instance().PackageMethods.GetCostCategories(), c => c.Name == "Fresh");
            Assert.Single(new XTRoot().AttachmentTypes.Cast<AttachmentType>(), t => t.Name == "Fresh");
        }

        [Fact]
        public void HalfVacationDayBooksHalfTheHours()
        {
            // With the eight hours per day from AddEmployee, a half vacation day books 8 / 2 = 4
            // hours.
            int employee = AddEmployee("halfday").AutoID;
            var tuesday = new DateTime(2021, 3, 2);
            // The last argument asks for a half day on a one-day range.
            Ok(_xt.Hours.SetVacation(employee, tuesday, tuesday, true));
            Assert.Equal(4, _xt.Hours.GetDay(tuesday, employee).VacationHours);
        }

        [Fact]
        public void WorkCalendarDaysAreEditedAndVacationAndIllnessSet()
        {
            int employee = AddEmployee("calendar").AutoID;
            var monday = new DateTime(2021, 3, 1);
            // The day object's setters write straight to the server without Edit and Post: a fresh
            // GetDay reads the remark and the two special hours back.
            HoursDay day = _xt.Hours.GetDay(monday, employee);
            day.Remark = "remote";
            day.SpecialHours = 2;
            Assert.Equal("remote", _xt.Hours.GetDay(monday, employee).Remark);
            Assert.Equal(2, _xt.Hours.GetDay(monday, employee).SpecialHours);

            // A two-day full vacation books all 8 hours on each day and takes two days off the ten
            // from AddEmployee: 10 - 2 = 8 left.
            Ok(_xt.Hours.SetVacation(employee, monday.AddDays(1), monday.AddDays(2), false));
            Assert.Equal(8, _xt.Hours.GetDay(monday.AddDays(2), employee).VacationHours);
            Assert.Equal(8, Staff.GetEmployee(employee).VacationDaysLeft);
            Ok(_xt.Hours.SetIllness(employee, monday.AddDays(3), monday.AddDays(3)));
            Assert.Equal(8, _xt.Hours.GetDay(monday.AddDays(3), employee).IllHours);
        }

        [Fact]
        public void ContactsAreKeptLocallyAndFoundByName()
        {
            var contact = new Contact { PreName = "Ann", SurName = "Smith", Mail = "ann@example.org" };
            Ok(contact.SetCompany(new Customer()));
            Ok(_xt.Contacts.AddContact(contact));
            // The contacts indexer finds a contact by surname and by first name and returns the
            // very instance added.
            Assert.Same(contact, _xt.Contacts["Smith"]);
            Assert.Same(contact, _xt.Contacts["Ann"]);
            // Deleting a contact or linking one to a customer is answered with error number 42
            // instead of success.
            Assert.Equal(42, contact.Delete().ErrNo);
            Assert.Equal(42, new Customer().LinkContact(contact).ErrNo);
        }
    }
}
