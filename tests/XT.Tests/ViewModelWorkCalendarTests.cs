/*
 * Runs the work calendar commands through UIApplication.ExecuteCommand and checks their effect
 * through the work calendar server's month hours and workplans and through the employees
 * VMTools.Default keeps. AddEmployee makes each employee through the employee-create command with
 * 8 hours a day, 30 vacation days a year and 10 left; Day and DaysLeft read one date's hours and
 * the days left back. Holiday, vacation-fill, overtime and workplan-edit commands are undone
 * through ViewModelFixture.Undo, while vacation is expected not to be undoable. The overtime tests
 * write XML and HTML into fresh folders under TestDatabase.Folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DalteRen.DataContracts;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarViewModel;
using WorkCalendarViewModel.VMCommand;
using WorkCalendarViewModel.ViewModel;
using XTCore.Encryption;
using XTViewModel;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// View models: the work calendar commands with their undo as the calendar windows run them; the work
    /// calendar connector takes its session from the view models' backend. March 2021 begins on a Monday.
    /// </summary>
    public class ViewModelWorkCalendarTests : IClassFixture<ViewModelFixture>
    {
        /// <summary>
        /// Offsets from it land on known weekdays: AddDays(7) is Monday 8 March, AddDays(9)
        /// Wednesday 10 and AddDays(11) Friday 12.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2021, 3, 1);

        public ViewModelWorkCalendarTests(ViewModelFixture core)
        {
        }

        private static IWorkCalendar Server => WorkCalCurrentServer.Instance().Server;

        private static EmployeeData AddEmployee(string login)
        {
            var emp = new EmployeeData { Login = login, SurName = login, FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo(), HoursPerDay = 8, VacationDaysPA = 30, VacationDaysLeft = 10 };
            UIApplication.ExecuteCommand(new XTViewModel.VMCommand.EmployeeCreateCommandUI(emp, new List<WageData>()));
            // The loaded copy is returned, carrying the AutoID the create command set.
            return VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == emp.AutoID).Employee;
        }

        /// <summary>
        /// Single on the date throws unless the month's list holds exactly one entry for that day.
        /// </summary>
        private static HoursDayData Day(int employee, DateTime day)
        {
            return Server.GetMonthHours(employee, day.Year, day.Month).Single(d => d.Date == day);
        }

        private static decimal DaysLeft(int employee)
        {
            // Read from the loaded employees, not the server, which is why the fill test reloads
            // them after its undo before reading.
            return VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == employee).Employee.VacationDaysLeft;
        }

        [Fact]
        public void HolidaysAreSetRemovedAndUndone()
        {
            XTLicence.Instance.LicenceTaker = "Test";
            int emp = AddEmployee("holly").AutoID;
            // Eight hours Monday to Friday through 2021, so Monday 5 April starts with 8 debit
            // hours and a holiday brings it to 0.
            Server.SetWorkplan(emp, new[] { new WorkplanData { EmployeeID = emp, ValidFrom = new DateTime(2021, 1, 1), ValidUntil = new DateTime(2021, 12, 31), HoursMon = 8, HoursTue = 8, HoursWed = 8, HoursThu = 8, HoursFri = 8 } });
            DateTime easter = new DateTime(2021, 4, 5);
            Assert.Equal(8, Day(emp, easter).DebitHours);

            UIApplication.ExecuteCommand(new SetHolidayCommand(easter, 1, "Easter Monday"));
            Assert.Equal(0, Day(emp, easter).DebitHours);
            Assert.Equal((short)ActionID.ACTION_SETHOLIDAY, ViewModelFixture.Undo());
            Assert.Equal(8, Day(emp, easter).DebitHours);

            UIApplication.ExecuteCommand(new SetHolidayCommand(easter, 1, "Easter Monday"));
            // Removing the holiday gives back the 8 hours; undoing the removal sets the holiday
            // again.
            UIApplication.ExecuteCommand(new RemoveHolidayCommand(easter, "no holiday"));
            Assert.Equal(8, Day(emp, easter).DebitHours);
            Assert.Equal((short)ActionID.ACTION_REMOVEHOLIDAY, ViewModelFixture.Undo());
            Assert.Equal(0, Day(emp, easter).DebitHours);
        }

        [Fact]
        public void VacationAndIllnessAreSetAndRemovedButNotUndone()
        {
            var victor = AddEmployee("victor");
            // Monday 8 to Wednesday 10 March with the last day half makes 2.5 days, so 10 − 2.5
            // leaves 7.5, and 10 March carries 4 vacation hours, half of the 8-hour day.
            var vacation = new vmVacationData { Employee = victor, Start = Monday.AddDays(7), End = Monday.AddDays(9), LastDayHalf = true, Remark = "Holidays" };
            Assert.True(vacation.Validate(out _));
            UIApplication.ExecuteCommand(new SetVacationCommand(vacation));
            Assert.Equal(7.5m, DaysLeft(victor.AutoID));
            Assert.Equal(4, Day(victor.AutoID, Monday.AddDays(9)).VacationHours);
            // The vacation command cannot be undone: the failure comes out of the task's Result
            // wrapped in an AggregateException.
            Assert.Throws<AggregateException>(() => ViewModelFixture.Undo());

            UIApplication.ExecuteCommand(new RemoveVacationCommand(vacation));
            Assert.Equal(10m, DaysLeft(victor.AutoID));

            // Thursday 11 and Friday 12 March; Friday counts its full 8 ill hours.
            var illness = new vmVacationData { Employee = victor, Start = Monday.AddDays(10), End = Monday.AddDays(11), Remark = "Flu" };
            UIApplication.ExecuteCommand(new SetIllnessCommand(illness));
            Assert.Equal(8, Day(victor.AutoID, Monday.AddDays(11)).IllHours);
            UIApplication.ExecuteCommand(new RemoveIllnessCommand(illness));
            Assert.Equal(0, Day(victor.AutoID, Monday.AddDays(11)).IllHours);
        }

        [Fact]
        public void VacationAccountsAreFilledAndOvertimeCalculatedIntoFilesAndUndone()
        {
            var otto = AddEmployee("otto");
            // Filling adds the 30 yearly days to the 10 left, giving 40; after undo the employees
            // are reloaded before 10 is checked.
            UIApplication.ExecuteCommand(new FillVacationCommand(new[] { otto.AutoID }, false));
            Assert.Equal(40, DaysLeft(otto.AutoID));
            Assert.Equal((short)ActionID.ACTION_FILLVACATION, ViewModelFixture.Undo());
            VMTools.Default.RefreshEmployees();
            Assert.Equal(10, DaysLeft(otto.AutoID));

            string dir = Path.Combine(TestDatabase.Folder, "overtime-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The stylesheet writes only the count of DailyWork elements into the body, so the
            // HTML holds >7< for a seven-day period.
            File.WriteAllText(Path.Combine(dir, "hours.xsl"), "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><html><body><xsl:value-of select=\"count(//DailyWork)\"/></body></html></xsl:template></xsl:stylesheet>");
            // 1 to 7 March is seven days, so seven DailyWork elements; the HTML is written but not
            // opened.
            var overview = new vmHourOverview { AllowPeriodFromChange = true, PeriodFrom = Monday, PeriodTo = Monday.AddDays(6), XslFilePath = "hours.xsl", OpenHtmlFile = false };
            overview.Employees.Add(new UIEmployee(otto));
            overview.OutputFilePath = Path.Combine(dir, "overtime.xml");
            UIApplication.ExecuteCommand(new CalculateOvertimeCommand(overview, dir));

            Assert.Equal(7, XDocument.Load(overview.OutputFilePath).Root.Elements("DailyWork").Count());
            Assert.Contains(">7<", File.ReadAllText(Path.Combine(dir, "overtime.html")));
            // -5 * 8 is -40: five weekdays, 1 to 5 March, at eight hours each with nothing worked;
            // undo and a reload bring the account back to 0.
            Assert.Equal(-5 * 8, VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == otto.AutoID).Employee.OvertimeAccount);
            Assert.Equal((short)ActionID.ACTION_CALCOVERTIME, ViewModelFixture.Undo());
            VMTools.Default.RefreshEmployees();
            Assert.Equal(0, VMTools.Default.AllEmployees.Single(e => e.Employee.AutoID == otto.AutoID).Employee.OvertimeAccount);
        }

        [Fact]
        public void OvertimeOfEmployeesWithDottedLoginsGoesIntoOneFileEach()
        {
            // Logins containing a dot.
            var anna = AddEmployee("ot.anna");
            var bert = AddEmployee("ot.bert");
            string dir = Path.Combine(TestDatabase.Folder, "overtime-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // no HTML is written, so the one to open is not there
            var overview = new vmHourOverview { AllowPeriodFromChange = true, PeriodFrom = Monday, PeriodTo = Monday.AddDays(6), GenerateHtmlFile = false, OpenHtmlFile = true };
            overview.Employees.Add(new UIEmployee(anna));
            overview.Employees.Add(new UIEmployee(bert));
            overview.OutputFilePath = Path.Combine(dir, "overtime.xml");
            // With two employees listed, each gets its own XML file, named from the output file
            // name, an underscore and the whole login, dot included.
            UIApplication.ExecuteCommand(new CalculateOvertimeCommand(overview, dir));

            Assert.True(File.Exists(Path.Combine(dir, "overtime_ot.anna.xml")));
            Assert.True(File.Exists(Path.Combine(dir, "overtime_ot.bert.xml")));
        }

        [Fact]
        public void WorkplanPeriodStartingBeforeTheOvertimeDateIsNotEdited()
        {
            var walt = AddEmployee("walt");
            UIApplication.ExecuteCommand(new WorkplanAddCommandUI(new vmWorkplan(Server.GetWorkplan(walt.AutoID), walt), new vmWorkplanEntry(new WorkplanData { EmployeeID = walt.AutoID, ValidFrom = new DateTime(2021, 5, 1), ValidUntil = new DateTime(2021, 12, 31), HoursMon = 4, HoursTue = 4, HoursWed = 4, HoursThu = 4, HoursFri = 4 })));
            // The plan is built with an overtime date of 31 May, after the period's start on 1
            // May, so moving that start to 1 June must throw and leave the stored period as it
            // was.
            var plan = new vmWorkplan(Server.GetWorkplan(walt.AutoID), new EmployeeData { AutoID = walt.AutoID, OvertimeDate = new DateTime(2021, 5, 31) });
            var edited = plan.Periods.Single(p => p.ValidFrom == new DateTime(2021, 5, 1));
            // Cloned before the change; the edit command gets both the changed entry and this
            // original.
            var original = (WorkplanData)edited.Clone();
            edited.ValidFrom = new DateTime(2021, 6, 1);

            Assert.ThrowsAny<Exception>(() => UIApplication.ExecuteCommand(new WorkplanEditCommandUI(plan, edited, original)));
            Assert.Contains(Server.GetWorkplan(walt.AutoID), p => p.ValidFrom == new DateTime(2021, 5, 1));
        }

        [Fact]
        public void WorkplanPeriodsAreAddedEditedDeletedAndUndone()
        {
            var wilma = AddEmployee("wilma");
            var plan = new vmWorkplan(Server.GetWorkplan(wilma.AutoID), wilma);
            var entry = new vmWorkplanEntry(new WorkplanData { EmployeeID = wilma.AutoID, ValidFrom = new DateTime(2021, 5, 1), ValidUntil = new DateTime(2021, 12, 31), HoursMon = 4, HoursTue = 4, HoursWed = 4, HoursThu = 4, HoursFri = 4 });
            UIApplication.ExecuteCommand(new WorkplanAddCommandUI(plan, entry));
            // 3 May 2021 is a Monday, so it gets the period's 4 hours.
            Assert.Equal(4, Day(wilma.AutoID, new DateTime(2021, 5, 3)).DebitHours);

            // Rebuilt from the server after each command so the period found carries its stored
            // state.
            plan = new vmWorkplan(Server.GetWorkplan(wilma.AutoID), wilma);
            var edited = plan.Periods.Single(p => p.ValidFrom == new DateTime(2021, 5, 1));
            var original = (WorkplanData)edited.Clone();
            edited.HoursMon = 6;
            UIApplication.ExecuteCommand(new WorkplanEditCommandUI(plan, edited, original));
            // Monday hours become 6, and undo returns them to 4.
            Assert.Equal(6, Day(wilma.AutoID, new DateTime(2021, 5, 3)).DebitHours);
            Assert.Equal((short)ActionID.ACTION_EDITWORKPLANENTRY, ViewModelFixture.Undo());
            Assert.Equal(4, Day(wilma.AutoID, new DateTime(2021, 5, 3)).DebitHours);

            plan = new vmWorkplan(Server.GetWorkplan(wilma.AutoID), wilma);
            UIApplication.ExecuteCommand(new WorkplanDeleteCommandUI(plan, plan.Periods.Single(p => p.ValidFrom == new DateTime(2021, 5, 1))));
            Assert.DoesNotContain(Server.GetWorkplan(wilma.AutoID), p => p.ValidFrom == new DateTime(2021, 5, 1));
        }
    }
}
