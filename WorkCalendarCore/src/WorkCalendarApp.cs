/*
 * Serves work-calendar data for one XTApplication: it builds each day's debit and credit hours,
 * fills missing days in the stored hours, resolves workplans and writes XML exports of sessions
 * and hours. Instances are cached per application in a static dictionary, and GetInstance also
 * runs the one-time database setup in Init. Day rows come from reposHours, debit hours from the
 * workplan store, weekend rules and the employee's hours per day, and credit hours from the
 * application's sessions. Reading a day or a month creates and saves any missing day row, so reads
 * and exports also write to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using WorkCalendarCore.Export;
using WorkCalendarCore.Repositories;
using WorkCalendarDB;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using XTCore;
using XTCore.Employees;
using XTCore.Export;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using XTModel;

namespace WorkCalendarCore
{
    public class WorkCalendarApp
    {
        protected XTApplication _xtApp;
        /// <summary>
        /// Each instance owns its store objects; GetHoursStore and GetWorkplanStore hand out these
        /// same instances.
        /// </summary>
        protected reposHours HoursStore = new reposHours();
        protected reposWorkplan WorkplanStore = new reposWorkplan();
        /// <summary>
        /// Shared by all instances and set once Init has configured the database context.
        /// </summary>
        protected static bool staticInitDone = false;

        internal reposWorkplan GetWorkplanStore()
        {
            return WorkplanStore;
        }

        internal XTApplication XTApp { get { return _xtApp; } }

        /// <summary>
        /// Runs the database setup once per process; later calls return without doing anything.
        /// </summary>
        public static void Init()
        {
            if (!staticInitDone)
            {
                XTDatabaseWc.GetInstance().Init(XTDatabase.XTDatabase.ProviderConnStr);
                staticInitDone = true;
            }
        }

        /// <summary>
        /// Keyed by the hash code of the XTApplication.
        /// </summary>
        protected static Dictionary<int, WorkCalendarApp> _appStore = new Dictionary<int, WorkCalendarApp>();

        /// <summary>
        /// On the first request for an application, creates and caches its instance and runs Init;
        /// later calls with the same application return the cached instance. Code that calls the
        /// constructor directly must call Init itself.
        /// </summary>
        public static WorkCalendarApp GetInstance(XTApplication xtApp)
        {
            if (!_appStore.ContainsKey(xtApp.GetHashCode()))
            {
                WorkCalendarApp newApp = new WorkCalendarApp(xtApp);
                WorkCalendarApp.Init();
                _appStore.Add(xtApp.GetHashCode(), newApp);
            }
            return _appStore[xtApp.GetHashCode()];
        }

        /// <summary>
        /// Drops the cached instance so the next GetInstance builds a new one; an unknown
        /// application is ignored.
        /// </summary>
        public static void RemoveInstance(XTApplication xtApp)
        {
            if (_appStore.ContainsKey(xtApp.GetHashCode()))
            {
                _appStore.Remove(xtApp.GetHashCode());
            }
        }

        public WorkCalendarApp(XTApplication xtApp)
        {
            _xtApp = xtApp;
        }

        /// <summary>
        /// Returns false when vacation or ill hours exceed the debit hours by more than 0.001
        /// (CompareFloat gives -1 when the first value is larger), so a partial vacation or sick
        /// day passes the check.
        /// </summary>
        internal bool CheckDebitHours(HoursDayData hours)
        {
            if (InterfaceTools.CompareFloat(hours.VacationHours, hours.DebitHours, 0.001m) == -1)
                return false;
            if (InterfaceTools.CompareFloat(hours.IllHours, hours.DebitHours, 0.001m) == -1)
                return false;
            return true;
        }

        /// <summary>
        /// A row stored under employee ID 0 for this day with zero debit hours makes the day free
        /// for every employee. Without such a row, or with nonzero hours in it, the workday rules
        /// apply.
        /// </summary>
        protected decimal GetDebitHoursForDay(Int32 employeeID, DateTime day)
        {
            HoursDayData curDayHours = HoursStore.GetDay(0, day);
            if (curDayHours != null && curDayHours.DebitHours == 0)
                return decimal.Zero;

            return GetWorkdayDebitHours(employeeID, day);
        }

        /// <summary>
        /// Debit hours of a day that is no holiday: the workplan, weekend, employee default.
        /// </summary>
        internal decimal GetWorkdayDebitHours(Int32 employeeID, DateTime day)
        {
            decimal result = default(decimal);
            // Order of precedence: a workplan value wins even on weekends; then Saturday and
            // Sunday give 0; then the employee's hours per day; employee ID 0 gets 8 on weekdays.
            // For an employee that cannot be found, a warning is traced and 0 is returned.
            decimal? workWorkplanHours = WorkplanStore.GetDebitHoursForDay(employeeID, day);
            if (workWorkplanHours.HasValue)
                return workWorkplanHours.Value;

            if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                return decimal.Zero;

            if (employeeID != 0)
            {
                var emp = XTCore.Employees.Employee.GetEmployee(employeeID);
                if (emp != null)
                    return emp.HoursPerDay;
            }
            else
                return 8.0m;

            Trace.TraceWarning("Could not find working hours data. EmpID: " + employeeID.ToString() + " Day: " + day.ToString("O"));
            return result;
        }

        /// <summary>
        /// Builds a midnight-dated row with only debit hours and saves it without overwrite. If a
        /// row for that date already exists it stays unchanged, and the returned model keeps its
        /// default AutoID.
        /// </summary>
        protected HoursDayData CreateDayHours(Int32 employeeID, DateTime day)
        {
            Trace.TraceInformation("Create hours data for EmployeeID: " + employeeID.ToString() + " at " + day.ToString("O"));
            HoursDayData result = new HoursDayData()
            {
                Date = day.Date,
                EmployeeID = employeeID,
                DebitHours = GetDebitHoursForDay(employeeID, day.Date)
            };
            HoursStore.SaveHours(result, false);

            return result;
        }

        /// <summary>
        /// Returns the stored day, creating and saving it first if it is missing. Credit hours are
        /// summed from the sessions of that calendar day unless withoutCredit is set; AssignEntry
        /// does not map them, so they exist only on the returned model, and rows of employee ID 0
        /// get none.
        /// </summary>
        public HoursDayData GetDayHours(Int32 employeeID, DateTime day, bool withoutCredit = false)
        {
            HoursDayData result = HoursStore.GetDay(employeeID, day);
            if (result == null)
                result = CreateDayHours(employeeID, day);

            if (result.EmployeeID > 0 && !withoutCredit)
            {
                IEnumerable<Session> sessions = _xtApp.GetDailySessions(day, result.EmployeeID);
                result.CreditHours = sessions.Where(sess => sess.Date.Date == day.Date).Sum(sess => sess.Hours);
            }

            return result;
        }

        /// <summary>
        /// Covers the month plus 15 days on each side, the same window as reposHours.GetMonth; for
        /// February 2023 that is 17 Jan to 15 Mar. Sessions are loaded once for the whole window
        /// and then filtered per day.
        /// </summary>
        public List<HoursDayData> GetMonthHours(Int32 employeeID, Int32 year, Int32 month)
        {
            List<HoursDayData> result = HoursStore.GetMonth(employeeID, year, month).ToList();

            DateTime pastDate = new DateTime(year, month, 1).AddDays(-15).Date;
            DateTime futureDate = new DateTime(year, month, DateTime.DaysInMonth(year, month)).AddDays(15).Date;

            ICollection<Session> allSess = Session.GetPeriodSessions(_xtApp, pastDate, futureDate, employeeID);

            DateTime runningDate = pastDate;
            while (runningDate <= futureDate)
            {
                var hours = result.SingleOrDefault(hd => hd.Date.Date == runningDate.Date);
                // Missing days are created, saved and appended at the end, so the returned list is
                // not in date order.
                if (hours == null)
                {
                    hours = CreateDayHours(employeeID, runningDate);
                    result.Add(hours);
                }
                if (hours.EmployeeID > 0)
                {
                    hours.CreditHours = allSess.Where(sess => sess.Date.Date == runningDate.Date).Sum(sess => sess.Hours);
                }

                runningDate = runningDate.AddDays(1);
            }

            return result;
        }

        public reposHours GetHoursStore()
        {
            return HoursStore;
        }

        /// <summary>
        /// Merges the explicit employee IDs with the members of each group and drops duplicates,
        /// keeping first-seen order: EmpIDs [3, 5] and a group of {5, 7} give [3, 5, 7]. One export
        /// entry is produced per employee.
        /// </summary>
        public ExportResult SessionList(SessionListFilter filter)
        {
            ExportResult result = new ExportResult();
            result.ExportDataEntrys = new List<ExportEntry>();

            var employeeIDs = new List<Int32>();
            employeeIDs.AddRange(filter.EmpIDs);
            filter.GroupIDs.ForEach(groupID =>
            {
                employeeIDs.AddRange(XTCore.Employees.Group.GetGroup(groupID).EmployeeIDs);
            });
            employeeIDs = employeeIDs.Distinct().ToList();

            foreach (Int32 empID in employeeIDs)
            {
                ExportEntry et = new ExportEntry()
                {
                    EmployeeID = empID,
                    Data = SessionListExport(filter.PeriodFrom, filter.PeriodTo, empID, filter.XslFilePath)
                };
                result.ExportDataEntrys.Add(et);
            }

            return result;
        }

        /// <summary>
        /// Resolves employees the same way as SessionList, but builds an hours overview per
        /// employee instead of a session list.
        /// </summary>
        public ExportResult ExportHours(HoursExportFilter filter)
        {
            ExportResult result = new ExportResult();
            result.ExportDataEntrys = new List<ExportEntry>();
            var employeeIDs = new List<Int32>();
            employeeIDs.AddRange(filter.EmpIDs);
            filter.GroupIDs.ForEach(groupID =>
            {
                employeeIDs.AddRange(XTCore.Employees.Group.GetGroup(groupID).EmployeeIDs);
            });
            employeeIDs = employeeIDs.Distinct().ToList();

            foreach (Int32 empID in employeeIDs)
            {
                ExportEntry et = new ExportEntry()
                {
                    EmployeeID = empID,
                    Data = ExportHours(filter.PeriodFrom, filter.PeriodTo, empID, filter.XslFilePath)
                };
                result.ExportDataEntrys.Add(et);
            }

            return result;
        }

        /// <summary>
        /// Without accountancy access a user gets session and employee data only for their own ID.
        /// Any other ID still produces a document, holding just the settings element.
        /// </summary>
        internal byte[] SessionListExport(DateTime fromDate, DateTime toDate, Int32 EmpID, String XSLFilePath)
        {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", Encoding.UTF8.WebName, "yes"),
                new XElement("ProjectXTSessionList"));

            // The document is rebuilt so the stylesheet instruction sits before the root element,
            // where an xml-stylesheet processing instruction must appear.
            if (XSLFilePath != null)
                doc = new XDocument(doc.Declaration, new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + XSLFilePath + "'"), doc.Root);

            if (XTApp.Access.HasAccountancyAccess || XTApp.Access.UserID == EmpID)
            {
                // Sessions are ordered by date and then by start time, so the export lists them in
                // time order.
                var query = XTDatabase.XTDatabase.GetContext().ARBSIT
                    .Where(sess => sess.BEARBEITERID == EmpID && sess.DATUM >= fromDate && sess.DATUM <= toDate)
                    .OrderBy(sess => sess.DATUM)
                    .ThenBy(sess => sess.STARTZEIT);

                List<Session> sessions = new List<Session>();
                foreach (ARBSIT dbSession in query)
                    sessions.Add(new Session(dbSession, XTApp));

                foreach (var session in sessions)
                    doc.Root.Add(XmlExport.ExportXml(session, XTApp));

                Employee emp = XTCore.Employees.Employee.GetEmployee(EmpID);
                doc.Root.Add(XmlExport.ExportXml(emp, XTApp));
            }

            XElement settings = new XElement("SessionListSettings");
            settings.Add(new XElement("PeriodStart", XmlExport.DateToXml(fromDate)));
            settings.Add(new XElement("PeriodEnd", XmlExport.DateToXml(toDate)));
            // ExportDate is the current UTC time, so two exports of the same period differ in this
            // element.
            settings.Add(new XElement("ExportDate", XmlExport.DateToXml(DateTime.UtcNow)));
            settings.Add(new XElement("EmployeeID", "EM" + EmpID.ToString()));

            doc.Root.Add(settings);

            return XmlExport.GetByteArray(doc);
        }

        /// <summary>
        /// Walks each calendar day from the start date while it is not after the end: 3 Mar 14:00
        /// to 5 Mar 00:00 covers 3, 4 and 5 Mar. Each day goes through GetDayHours, so exporting
        /// also creates and saves rows for missing days.
        /// </summary>
        internal byte[] ExportHours(DateTime from, DateTime to, Int32 EmpID, String XSLFilePath)
        {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", Encoding.UTF8.WebName, "yes"),
                new XElement("ProjectXTOverView"));

            if (XSLFilePath != null)
                doc = new XDocument(doc.Declaration, new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + XSLFilePath + "'"), doc.Root);

            if (XTApp.Access.HasAccountancyAccess || XTApp.Access.UserID == EmpID)
            {
                for (DateTime curDay = from.Date; curDay <= to; curDay = curDay.AddDays(1))
                {
                    HoursDayData hours = GetDayHours(EmpID, curDay);
                    doc.Root.Add(WCXmlExport.ExportXml(hours, this));
                }

                Employee emp = XTCore.Employees.Employee.GetEmployee(EmpID);
                doc.Root.Add(XmlExport.ExportXml(emp, XTApp));
            }

            XElement settings = new XElement("OverViewSettings");
            settings.Add(new XElement("PeriodStart", XmlExport.DateToXml(from)));
            settings.Add(new XElement("PeriodEnd", XmlExport.DateToXml(to)));
            settings.Add(new XElement("EmployeeID", "EM" + EmpID.ToString()));

            doc.Root.Add(settings);

            return XmlExport.GetByteArray(doc);
        }

        public ICollection<WorkplanData> GetWorkplan(Int32 employeeID)
        {
            // first get the entries
            ICollection<WorkplanData> result = WorkplanStore.GetWorkPlanForEmployee(employeeID);

            // if the result is empty, we need a default ...
            if (!result.Any())
            {
                // With no stored workplan, a default covering MINDATE to MAXDATE is built from the
                // employee's hours per day for Monday to Friday, with zero hours for the weekend.
                var emp = XTCore.Employees.Employee.GetEmployee(employeeID);
                WorkplanData entry = new WorkplanData()
                {
                    EmployeeID = employeeID,
                    AutoID = -42,
                    ValidFrom = SharedConst.MINDATE,
                    ValidUntil = SharedConst.MAXDATE,
                    HoursMon = emp.HoursPerDay,
                    HoursTue = emp.HoursPerDay,
                    HoursWed = emp.HoursPerDay,
                    HoursThu = emp.HoursPerDay,
                    HoursFri = emp.HoursPerDay,
                    HoursSat = decimal.Zero,
                    HoursSun = decimal.Zero
                };

                // The default is only added to the returned collection; nothing here saves it.
                result.Add(entry);
            }

            // now we order the workplans according the valid from date.
            return result.OrderBy(en => en.ValidFrom).ToList();
        }
    }
}
