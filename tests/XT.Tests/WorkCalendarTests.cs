/*
 * Drives the work calendar client against a logged-in core, the way its view models call it, and
 * checks the stored results through employee data, month views, undo and XML exports. Each test
 * adds its own employee through the helpers, so balances start from known values: 8 hours per day,
 * 30 vacation days a year, 10 days left. Day() reads one date from a month view, Filter() and
 * Xml() build an export request and parse its single document, and UndoLastCommand() checks that
 * each command can be reversed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DalteRen;
using DalteRen.DataContracts;
using WorkCalendarCore;
using WorkCalendarCoreConnector;
using WorkCalendarInterface.DataContracts;
using XTCore.Encryption;
using XTCoreConnector;
using Xunit;
using WorkCalendarInterface;

namespace XT.Tests
{
    /// <summary>
    /// Hours, holidays, vacation, illness, overtime, exports and workplans, through WorkCalendarCoreClient
    /// as the work calendar's view models call it. March 2021 begins on a Monday.
    /// </summary>
    public class WorkCalendarTests : IClassFixture<CoreFixture>
    {
        private static readonly DateTime Monday = new DateTime(2021, 3, 1);
        private readonly CoreClient _client;
        private readonly IEmployeeMethods _staff;
        private readonly WorkCalendarCoreClient _wc = new WorkCalendarCoreClient();

        public WorkCalendarTests(CoreFixture core)
        {
            _client = core.Login();
            _staff = _client.GetEmployeeMethods();
            // the work calendar opens its database once per process, from the database of the core
            CoreFixture.SetStatic(typeof(WorkCalendarApp), "staticInitDone", false);
            _wc.SetSessionData(_client.GetApplication());
        }

        /// <summary>
        /// The 8 hours per day and 10 days left are the base for later figures, such as 10 - 2.5 =
        /// 7.5 after a vacation and 10 + 30 = 40 after filling.
        /// </summary>
        private int AddEmployee(string login)
        {
            return _staff.AddEmployee2(new EmployeeData
            {
                Login = login, SurName = login, FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo(), HoursPerDay = 8, VacationDaysPA = 30, VacationDaysLeft = 10
            }, new List<WageData>());
        }

        private HoursDayData Day(int employee, DateTime day)
        {
            // Single() fails the test if the month view lacks the date or holds it twice.
            return _wc.GetMonthHours(employee, day.Year, day.Month).Single(d => d.Date == day);
        }

        private static HoursExportFilter Filter(int employee, DateTime from, DateTime to)
        {
            // The XSL path set here comes back as the export's processing instruction, which the
            // export test checks.
            return new HoursExportFilter { EmpIDs = new List<int> { employee }, GroupIDs = new List<int>(), PeriodFrom = from, PeriodTo = to, XslFilePath = "hours.xsl" };
        }

        private static XDocument Xml(ExportResult result)
        {
            // Single() makes the test fail unless the export returns exactly one entry.
            return XDocument.Load(new MemoryStream(result.ExportDataEntrys.Single().Data));
        }

        [Fact]
        public void MonthIsShownAndDaysAreEdited()
        {
            int emp = AddEmployee("hanna");
            var month = _wc.GetMonthHours(emp, 2021, 3);
            // The month view holds 61 days, which the assertion counts as 15 days, March's 31 and
            // 15 more.
            Assert.Equal(15 + 31 + 15, month.Count);
            // Monday + 5 is Saturday 6 March, which has no debit hours without a workplan.
            Assert.Equal(new[] { 8m, 0m }, new[] { Day(emp, Monday).DebitHours, Day(emp, Monday.AddDays(5)).DebitHours });

            var day = Day(emp, Monday);
            day.SpecialHours = 2;
            day.Remark = "Training";
            _wc.SaveDay(day);
            Assert.Equal("Training", Day(emp, Monday).Remark);
            Assert.Equal(2, Day(emp, Monday).SpecialHours);
            // Saving a day is recorded as a command with this caption.
            Assert.Equal(WorkCalendarStrings.Strings.Caption_EditHours, _client.GetLastCommandHeader());
        }

        [Fact]
        public void HolidayIsSetUndoneSetAgainAndRemoved()
        {
            XTLicence.Instance.LicenceTaker = "Test";
            int emp = AddEmployee("holly");
            // The plan gives Mondays 6 hours, so the holiday Monday shows 6 instead of the
            // employee's 8 hours per day.
            _wc.SetWorkplan(emp, new[] { new WorkplanData { EmployeeID = emp, ValidFrom = new DateTime(2021, 1, 1), ValidUntil = new DateTime(2021, 12, 31), HoursMon = 6, HoursTue = 8, HoursWed = 8, HoursThu = 8, HoursFri = 4 } });
            DateTime easter = new DateTime(2021, 4, 5);
            Assert.Equal(6, Day(emp, easter).DebitHours);

            _wc.SetHoliday(easter, 1, "Easter Monday");
            Assert.Equal(0, Day(emp, easter).DebitHours);
            Assert.Equal("Easter Monday", Day(emp, easter).Remark);
            // Undoing the holiday brings back the plan's 6 hours. The holiday is then set again so
            // that RemoveHoliday is tested on its own.
            _client.UndoLastCommand((short)ActionID.ACTION_SETHOLIDAY);
            Assert.Equal(6, Day(emp, easter).DebitHours);

            _wc.SetHoliday(easter, 1, "Easter Monday");
            _wc.RemoveHoliday(easter, "no holiday");
            // Removing a holiday restores the plan's hours and replaces the remark with the one
            // given.
            Assert.Equal(6, Day(emp, easter).DebitHours);
            Assert.Equal("no holiday", Day(emp, easter).Remark);
        }

        [Fact]
        public void RemovedHolidayGivesBackTheHoursPerDayWithoutWorkplan()
        {
            XTLicence.Instance.LicenceTaker = "Test";
            int emp = AddEmployee("pia");
            DateTime whitMonday = new DateTime(2021, 5, 24);
            // With no workplan, the Monday's debit comes from HoursPerDay, before and after the
            // holiday is set and removed.
            Assert.Equal(8, Day(emp, whitMonday).DebitHours);
            _wc.SetHoliday(whitMonday, 1, "Whit Monday");
            _wc.RemoveHoliday(whitMonday, "no holiday");
            Assert.Equal(8, Day(emp, whitMonday).DebitHours);
        }

        [Fact]
        public void VacationAndIllnessAreSetAndRemoved()
        {
            int emp = AddEmployee("victor");
            // The vacation runs Monday 8 to Wednesday 10 March, with a half last day. That gives 8
            // + 8 + 4 hours, or 2.5 days off the 10 left.
            var vacation = new VacationData { EmployeeID = emp, Start = Monday.AddDays(7), End = Monday.AddDays(9), LastDayHalf = true, Remark = "Holidays" };
            _wc.SetVacation(vacation);
            Assert.Equal(7.5m, _staff.GetEmployee(emp).VacationDaysLeft);
            Assert.Equal(new[] { 8m, 8m, 4m }, Enumerable.Range(7, 3).Select(d => Day(emp, Monday.AddDays(d)).VacationHours));
            Assert.Equal(WorkCalendarStrings.Strings.Caption_AddVacation, _client.GetLastCommandHeader());
            // This request covers ten weekdays, 15 to 26 March, against the 7.5 days left, and
            // ApplicationException is expected.
            Assert.Throws<ApplicationException>(() => _wc.SetVacation(new VacationData { EmployeeID = emp, Start = Monday.AddDays(14), End = Monday.AddDays(25), Remark = "" }));

            _wc.RemoveVacation(vacation);
            // Removing the vacation gives the 2.5 days back.
            Assert.Equal(10m, _staff.GetEmployee(emp).VacationDaysLeft);
            Assert.Equal(0, Day(emp, Monday.AddDays(8)).VacationHours);
            Assert.Equal(WorkCalendarStrings.Strings.Caption_RemoveVacation, _client.GetLastCommandHeader());

            // The illness falls on Thursday and Friday, 11 and 12 March, each carrying the full 8
            // ill hours.
            var illness = new VacationData { EmployeeID = emp, Start = Monday.AddDays(10), End = Monday.AddDays(11), Remark = "Flu" };
            _wc.SetIllness(illness);
            Assert.Equal(8, Day(emp, Monday.AddDays(11)).IllHours);
            Assert.Equal(WorkCalendarStrings.Strings.Caption_AddIllness, _client.GetLastCommandHeader());
            _wc.RemoveIllness(illness);
            Assert.Equal(0, Day(emp, Monday.AddDays(11)).IllHours);
            Assert.Equal(WorkCalendarStrings.Strings.Caption_RemoveIllness, _client.GetLastCommandHeader());
        }

        [Fact]
        public void VacationAccountsAreFilledAndOvertimeIsCalculated()
        {
            int emp = AddEmployee("otto");
            // Filling adds the 30 yearly days to the 10 left, giving 40. Undo returns the account
            // to 10.
            _wc.FillVacation(new[] { emp }, false);
            Assert.Equal(40, _staff.GetEmployee(emp).VacationDaysLeft);
            _client.UndoLastCommand((short)WorkCalendarInterface.ActionID.ACTION_FILLVACATION);
            Assert.Equal(10, _staff.GetEmployee(emp).VacationDaysLeft);

            var day = Day(emp, Monday);
            day.SpecialHours = 3;
            _wc.SaveDay(day);
            // The calculation covers Monday to Sunday. The XML holds one DailyWork element per
            // day, seven in all.
            var xml = Xml(_wc.CalculateHours(Filter(emp, Monday, Monday.AddDays(6))));
            // No work is booked, so the five weekdays owe 5 × 8 = 40 hours. The 3 special hours
            // count against that, giving -37, and the account date becomes Sunday 7 March.
            Assert.Equal(3 - 5 * 8, _staff.GetEmployee(emp).OvertimeAccount);
            Assert.Equal(Monday.AddDays(6), _staff.GetEmployee(emp).OvertimeDate);
            Assert.Equal(7, xml.Root.Elements("DailyWork").Count());

            // Undo clears both the balance and the account date.
            _client.UndoLastCommand((short)WorkCalendarInterface.ActionID.ACTION_CALCOVERTIME);
            Assert.Equal(0, _staff.GetEmployee(emp).OvertimeAccount);
            Assert.Null(_staff.GetEmployee(emp).OvertimeDate);

            // a day of illness before the account date is compensated on the stored balance
            _wc.CalculateHours(Filter(emp, Monday, Monday.AddDays(6)));
            using (var ent = XTDatabase.XTDatabase.GetContext())
            {
                // Writing the balance straight into the table sets a known value of 10 while the
                // account date stays Sunday.
                ent.MITARBEI.Find(emp).STUNDENKONTO = 10;
                ent.SaveChanges();
            }
            _wc.SetIllness(new VacationData { EmployeeID = emp, Start = Monday.AddDays(2), End = Monday.AddDays(2), Remark = "Flu" });
            // The illness is on Wednesday 3 March, before that date. Its 8 hours are credited to
            // the stored balance: 10 + 8 = 18.
            Assert.Equal(18, _staff.GetEmployee(emp).OvertimeAccount);
        }

        [Fact]
        public void HoursAndSessionListsAreExported()
        {
            var tree = _client.GetPackageMethods();
            // A two-level package tree, Calendar with Booked below it, gives the session a node to
            // hang on.
            int leaf = PackageTreeTests.Add(tree, PackageTreeTests.Add(tree, -1, "Calendar"), "Booked");
            var day = DateTime.Today.AddDays(-1);
            // The session is dated yesterday and runs 08:00 to 11:00, 3 hours, for employee 1.
            tree.AddSession(tree.GetPackageLists(leaf).Node, new SessionData { Date = day, StartTime = day.AddHours(8), EndTime = day.AddHours(11), Hours = 3, Description = "work", EmployeeID = 1 });

            var hours = Xml(_wc.ExportHours(Filter(1, day.AddDays(-2), day)));
            Assert.Contains("hours.xsl", hours.Nodes().OfType<XProcessingInstruction>().Single().Data);
            // Employee IDs are exported with an EM prefix, and package nodes with a PK prefix.
            Assert.Equal("EM1", hours.Root.Element("OverViewSettings").Element("EmployeeID").Value);
            // Splitting on both '.' and ',' keeps the check independent of the decimal separator
            // of the current culture.
            Assert.Equal("3", hours.Root.Elements("DailyWork").Last().Element("WorkHours").Value.Split('.', ',')[0]);

            var list = Xml(_wc.SessionList(new SessionListFilter { EmpIDs = new List<int> { 1 }, GroupIDs = new List<int>(), PeriodFrom = day.AddDays(-2), PeriodTo = day }));
            Assert.Equal("PK" + leaf, list.Root.Element("Session").Element("NodeID").Value);
        }

        [Fact]
        public void WorkplanIsAddedEditedDeletedAndUndone()
        {
            int emp = AddEmployee("wilma");
            // With no stored plan, GetWorkplan still returns one entry, marked AutoID -42. The
            // last step shows that an empty plan brings this entry back.
            Assert.Equal(-42, _wc.GetWorkplan(emp).Single().AutoID);
            // a stored free Saturday that the plan gives hours gets no vacation or ill hours
            _wc.SaveDay(Day(emp, new DateTime(2021, 5, 1)));

            var period = new WorkplanData { EmployeeID = emp, ValidFrom = new DateTime(2021, 5, 1), ValidUntil = new DateTime(2021, 12, 31), HoursMon = 4, HoursTue = 4, HoursWed = 4, HoursThu = 4, HoursFri = 4, HoursSat = 2 };
            _wc.SetWorkplan(emp, new[] { period });
            Assert.Equal(4, _wc.GetWorkplan(emp).Single().HoursMon);
            Assert.Equal(4, Day(emp, new DateTime(2021, 5, 3)).DebitHours);
            var saturday = Day(emp, new DateTime(2021, 5, 1));
            // After the plan is set, the stored Saturday takes its 2 debit hours and keeps 0
            // vacation and ill hours.
            Assert.Equal(new[] { 2m, 0m, 0m }, new[] { saturday.DebitHours, saturday.VacationHours, saturday.IllHours });

            // stored days of the period follow the changed plan
            period.HoursMon = 6;
            // Saving the same period again with 6 Monday hours rewrites Monday 3 May. Undo returns
            // both the plan and the stored day to 4.
            _wc.SetWorkplan(emp, new[] { period });
            Assert.Equal(6, _wc.GetWorkplan(emp).Single().HoursMon);
            Assert.Equal(6, Day(emp, new DateTime(2021, 5, 3)).DebitHours);
            _client.UndoLastCommand((short)WorkCalendarInterface.ActionID.ACTION_SAVEWORKPLAN);
            Assert.Equal(4, _wc.GetWorkplan(emp).Single().HoursMon);
            Assert.Equal(4, Day(emp, new DateTime(2021, 5, 3)).DebitHours);

            // An empty array removes every plan for the employee.
            _wc.SetWorkplan(emp, new WorkplanData[0]);
            Assert.Equal(-42, _wc.GetWorkplan(emp).Single().AutoID);
        }
    }
}
