/*
 * Reads and replaces weekly work plans of employees. Each WORKPLAN row holds planned hours per
 * weekday and a validity range. A static helper picks the weekday's hours from an in-memory plan,
 * and GetDebitHoursForDay looks up the database row covering a date. GetWorkPlanForEmployee maps
 * all rows of an employee to WorkplanData, turning null columns into 0 or default dates.
 * OverwriteWorkplanForEmployee swaps the whole set in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTDatabase;
using WorkCalendarDB;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarCore.Repositories
{
    public class reposWorkplan
    {
        /// <summary>
        /// Maps a date's weekday to that plan's hours; e.g. a Friday returns HoursFri. The plan's
        /// validity range is not checked here.
        /// </summary>
        public static decimal GetDebitHoursFromWorkplan(DateTime date, WorkplanData workplanEntry)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return workplanEntry.HoursMon;
                case DayOfWeek.Tuesday:
                    return workplanEntry.HoursTue;
                case DayOfWeek.Wednesday:
                    return workplanEntry.HoursWed;
                case DayOfWeek.Thursday:
                    return workplanEntry.HoursThu;
                case DayOfWeek.Friday:
                    return workplanEntry.HoursFri;
                case DayOfWeek.Saturday:
                    return workplanEntry.HoursSat;
                case DayOfWeek.Sunday:
                    return workplanEntry.HoursSun;
                // DayOfWeek has exactly seven values, so this branch is not reached for a real
                // date.
                default:
                    return 0M;
            }
        }

        /// <summary>
        /// Returns null when employeeID is 0 or no row covers the date. This keeps "no plan" apart
        /// from a plan with 0 hours; null hour columns in a found row give 0.
        /// </summary>
        public decimal? GetDebitHoursForDay(int employeeID, DateTime date)
        {
            WORKPLAN workplanEntry = null;

            if (employeeID != 0)
            {
                // Both range ends are inclusive. No ordering is applied, so if several rows
                // overlap the date, which one is taken depends on the database.
                workplanEntry = WorkCalendarDB.XTDatabaseWc.GetInstance().GetEnt().WORKPLAN.Where(workplan => workplan.EMPLOYEEID == employeeID && workplan.VALIDFROM <= date && workplan.VALIDTO >= date).FirstOrDefault();
            }

            if (workplanEntry != null)
            {
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return workplanEntry.HOURSMON ?? 0;
                    case DayOfWeek.Tuesday:
                        return workplanEntry.HOURSTUE ?? 0;
                    case DayOfWeek.Wednesday:
                        return workplanEntry.HOURSWED ?? 0;
                    case DayOfWeek.Thursday:
                        return workplanEntry.HOURSTHU ?? 0;
                    case DayOfWeek.Friday:
                        return workplanEntry.HOURSFRI ?? 0;
                    case DayOfWeek.Saturday:
                        return workplanEntry.HOURSSAT ?? 0;
                    case DayOfWeek.Sunday:
                        return workplanEntry.HOURSSUN ?? 0;
                    default:
                        return (decimal?)null;
                }
            }

            return null;
        }

        public ICollection<WorkplanData> GetWorkPlanForEmployee(int employeeID)
        {
            // The query is deferred and runs when the foreach enumerates it.
            var wpQuery = WorkCalendarDB.XTDatabaseWc.GetInstance().GetEnt().WORKPLAN.Where(workplan => workplan.EMPLOYEEID == employeeID);

            var wpList = new List<WorkplanData>();
            foreach (var wp in wpQuery)
            {
                // Null columns become 0, and null dates become DateTime.MinValue, so callers
                // cannot tell a missing value from a real 0.
                wpList.Add(new WorkplanData()
                {
                    AutoID = wp.AUTOID,
                    EmployeeID = wp.EMPLOYEEID ?? 0,
                    ValidFrom = wp.VALIDFROM.GetValueOrDefault(),
                    ValidUntil = wp.VALIDTO.GetValueOrDefault(),
                    HoursMon = wp.HOURSMON ?? 0,
                    HoursTue = wp.HOURSTUE ?? 0,
                    HoursWed = wp.HOURSWED ?? 0,
                    HoursThu = wp.HOURSTHU ?? 0,
                    HoursFri = wp.HOURSFRI ?? 0,
                    HoursSat = wp.HOURSSAT ?? 0,
                    HoursSun = wp.HOURSSUN ?? 0
                });
            }

            return wpList;
        }

        /// <summary>
        /// The delete and the inserts are committed together, so a failure while adding keeps
        /// the previous plans. Passing an empty list clears every plan.
        /// </summary>
        public void OverwriteWorkplanForEmployee(IEnumerable<WorkplanData> list, int employeeID)
        {
            WorkCalendarDB.EntitiesWC entWCX = WorkCalendarDB.XTDatabaseWc.GetInstance().GetEnt();
            using (var transaction = entWCX.Database.BeginTransaction())
            {
                // The removal is saved inside the transaction, so it only becomes permanent
                // together with the inserts at Commit.
                var wpsQuery = entWCX.WORKPLAN.Where(workplan => workplan.EMPLOYEEID == employeeID);
                entWCX.WORKPLAN.RemoveRange(wpsQuery);
                entWCX.SaveChanges();

                foreach (var wp in list)
                {
                    WORKPLAN workplanEntry = new WORKPLAN();

                    // Each row gets the EmployeeID of its item, not the employeeID parameter, and
                    // the item's AutoID is not copied.
                    workplanEntry.EMPLOYEEID = wp.EmployeeID;
                    workplanEntry.VALIDFROM = wp.ValidFrom;
                    workplanEntry.VALIDTO = wp.ValidUntil;
                    workplanEntry.HOURSMON = wp.HoursMon;
                    workplanEntry.HOURSTUE = wp.HoursTue;
                    workplanEntry.HOURSWED = wp.HoursWed;
                    workplanEntry.HOURSTHU = wp.HoursThu;
                    workplanEntry.HOURSFRI = wp.HoursFri;
                    workplanEntry.HOURSSAT = wp.HoursSat;
                    workplanEntry.HOURSSUN = wp.HoursSun;

                    entWCX.WORKPLAN.Add(workplanEntry);
                }
                entWCX.SaveChanges();
                // Without reaching this line, disposing the transaction rolls back both the
                // deletion and the inserts.
                transaction.Commit();
            }
        }
    }
}
