/*
 * Stores one row per employee and day (debit, vacation, ill and special hours plus a remark) in
 * the STUNDEN table and converts rows to and from HoursDayData. Every public method gets its
 * Entity Framework context from XTDatabaseWc and queries or saves through it directly. AssignEntry
 * and FromDB are the two mapping points, and FromModel goes through AssignEntry.
 * MergeWorkplanChanges rewrites stored debit hours after a workplan change and logs adjusted
 * full-day absences through the caller's WorkCalendarApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkCalendarDB;
using WorkCalendarInterface.DataContracts;
using DalteRen;

namespace WorkCalendarCore.Repositories
{
    public class reposHours
    {
        /// <summary>
        /// Copies every model field except AutoID onto a new or tracked entity, so an existing row
        /// keeps its key. The date is cut to midnight, so 2024-03-05 14:30 is stored as 2024-03-05
        /// 00:00.
        /// </summary>
        protected static void AssignEntry(HoursDayData model, STUNDEN dbEntry)
        {
            dbEntry.DATUM = model.Date.Date;
            dbEntry.MITARBEITERID = model.EmployeeID;
            dbEntry.SOLLSTUNDEN = model.DebitHours;
            dbEntry.URLAUBSTUNDEN = model.VacationHours;
            dbEntry.KRANKSTUNDEN = model.IllHours;
            dbEntry.SONDERSTUNDEN = model.SpecialHours;
            dbEntry.BEMERKUNG = model.Remark;
        }

        /// <summary>
        /// Null hour columns become 0 through GetValueOrDefault, so the model cannot tell a missing
        /// value from zero. The date is taken as stored, including any time part.
        /// </summary>
        protected static HoursDayData FromDB(STUNDEN db)
        {
            return new HoursDayData()
            {
                AutoID = db.AUTOID,
                Date = db.DATUM,
                DebitHours = db.SOLLSTUNDEN.GetValueOrDefault(),
                EmployeeID = db.MITARBEITERID,
                VacationHours = db.URLAUBSTUNDEN.GetValueOrDefault(),
                IllHours = db.KRANKSTUNDEN.GetValueOrDefault(),
                SpecialHours = db.SONDERSTUNDEN.GetValueOrDefault(),
                Remark = db.BEMERKUNG
            };
        }

        protected static STUNDEN FromModel(HoursDayData model)
        {
            STUNDEN db = new STUNDEN();
            AssignEntry(model, db);
            return db;
        }

        /// <summary>
        /// Inserts a row, or with overwrite set updates the row matched by employee ID and exact
        /// date value. Without overwrite an existing row is left alone and nothing is saved. Only
        /// an inserted row copies its generated key back into the passed model; an update leaves
        /// the model's AutoID as it was.
        /// </summary>
        public void SaveHours(HoursDayData hours, bool overwrite = false)
        {
            STUNDEN newEntry = null;
            EntitiesWC ent = XTDatabaseWc.GetInstance().GetEnt();
            if (ent.STUNDEN.Any(h => h.MITARBEITERID == hours.EmployeeID && h.DATUM == hours.Date))
            {
                if (!overwrite)
                    return;
                STUNDEN entry = ent.STUNDEN.Where(h => h.MITARBEITERID == hours.EmployeeID && h.DATUM == hours.Date).Single();
                // The entity is tracked by the context, so changing its fields is enough for
                // SaveChanges to write them.
                AssignEntry(hours, entry);
            }
            else
                newEntry = ent.STUNDEN.Add(FromModel(hours));
            ent.SaveChanges();

            // newEntry is set only on the insert path, and the key is read after SaveChanges
            // because the database assigns it there.
            if (newEntry != null)
                hours.AutoID = newEntry.AUTOID;
        }

        /// <summary>
        /// Returns stored rows for the month plus 15 days on each side, the same window
        /// GetMonthHours fills. For March 2024 the query runs from 14 Feb 23:00 to 15 Apr 01:00,
        /// and the check below keeps rows dated 15 Feb through 15 Apr.
        /// </summary>
        public ICollection<HoursDayData> GetMonth(Int32 employeeID, Int32 year, Int32 month)
        {
            List<HoursDayData> result = new List<HoursDayData>();
            EntitiesWC ent = XTDatabaseWc.GetInstance().GetEnt();

            DateTime dbStartDate = new DateTime(year, month, 1).AddDays(-15).AddHours(-1.0);
            DateTime dbEndDate = new DateTime(year, month, DateTime.DaysInMonth(year, month)).AddDays(15).AddHours(1.0);
            DateTime compStartDate = new DateTime(year, month, 1).AddDays(-15);
            DateTime compEndDate = new DateTime(year, month, DateTime.DaysInMonth(year, month)).AddDays(15);

            foreach (STUNDEN entry in ent.STUNDEN.Where(hours => hours.DATUM >= dbStartDate &&
                hours.DATUM <= dbEndDate &&
                hours.MITARBEITERID == employeeID))
            {
                // Compares calendar dates in memory, which trims the query's one-hour margin back
                // to whole days.
                if (entry.DATUM.Date >= compStartDate && entry.DATUM.Date <= compEndDate)
                    result.Add(FromDB(entry));
            }

            return result;
        }

        public HoursDayData GetDay(Int32 employeeID, DateTime day)
        {
            var ent = XTDatabaseWc.GetInstance().GetEnt();
            // Matches the exact DateTime, so a day passed with a time part finds no midnight-dated
            // row.
            STUNDEN db = ent.STUNDEN.SingleOrDefault(h => h.MITARBEITERID == employeeID && h.DATUM == day);

            if (db != null)
                return FromDB(db);

            return null;
        }

        /// <summary>
        /// Does nothing when no row matches, so deleting a day that has no entry is not an error.
        /// </summary>
        public void DeleteEntry(Int32 employeeID, DateTime day)
        {
            EntitiesWC ent = XTDatabaseWc.GetInstance().GetEnt();
            STUNDEN db = ent.STUNDEN.SingleOrDefault(h => h.MITARBEITERID == employeeID && h.DATUM == day);
            if (db != null)
            {
                ent.STUNDEN.Remove(db);
                ent.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the rows of every employee, ID 0 included, whose stored date equals the given
        /// value exactly.
        /// </summary>
        public ICollection<HoursDayData> GetDailyHours(DateTime day)
        {
            var qDBhours = XTDatabaseWc.GetInstance().GetEnt().STUNDEN.Where(h => h.DATUM == day);
            List<HoursDayData> result = new List<HoursDayData>();
            foreach (var entry in qDBhours)
                result.Add(FromDB(entry));

            return result;
        }

        /// <summary>
        /// For each stored day of the employee inside the workplan's validity range, sets debit
        /// hours to the workplan's value. A vacation or ill value equal to a nonzero old debit
        /// counts as a full-day absence and follows the new debit: old 8, vacation 8, workplan 6
        /// gives vacation 6 and debit 6, while vacation 4 stays 4.
        /// </summary>
        public void MergeWorkplanChanges(WorkplanData workplanEntry, WorkCalendarApp wcApp)
        {
            EntitiesWC ent = XTDatabaseWc.GetInstance().GetEnt();
            var hoursQuery = ent.STUNDEN.Where(hours => hours.MITARBEITERID == workplanEntry.EmployeeID &&
                                                        hours.DATUM >= workplanEntry.ValidFrom &&
                                                        hours.DATUM <= workplanEntry.ValidUntil);

            ICollection<HoursDayData> beforeChanged = new List<HoursDayData>();
            ICollection<HoursDayData> afterChanged = new List<HoursDayData>();

            foreach (STUNDEN entry in hoursQuery)
            {
                bool changedByUser = false;
                decimal wpHours = reposWorkplan.GetDebitHoursFromWorkplan(entry.DATUM, workplanEntry);

                // Taken before any change so the log records the old values.
                var before = WorkCalendarCore.Repositories.reposHours.FromDB(entry);
                if (entry.SOLLSTUNDEN != wpHours)
                {
                    // A zero or null old debit never moves absence hours, since such a day has no
                    // full-day absence to follow.
                    if (entry.SOLLSTUNDEN.GetValueOrDefault() != 0 && entry.URLAUBSTUNDEN == entry.SOLLSTUNDEN)
                    {
                        entry.URLAUBSTUNDEN = wpHours;
                        changedByUser = true;
                    }
                    if (entry.SOLLSTUNDEN.GetValueOrDefault() != 0 && entry.KRANKSTUNDEN == entry.SOLLSTUNDEN)
                    {
                        entry.KRANKSTUNDEN = wpHours;
                        changedByUser = true;
                    }

                    entry.SOLLSTUNDEN = wpHours;
                }
                var after = WorkCalendarCore.Repositories.reposHours.FromDB(entry);

                // Only days whose absence hours were moved are logged; days where just the debit
                // changed are saved below without a log entry.
                if (changedByUser)
                {
                    beforeChanged.Add(before.Clone());
                    afterChanged.Add(after.Clone());
                }
            }

            if (beforeChanged.Any() || afterChanged.Any())
            {
                String logBefore = InterfaceTools.LogThis(beforeChanged, typeof(HoursDayData));
                String logAfter = InterfaceTools.LogThis(afterChanged, typeof(HoursDayData));
                wcApp.XTApp.GetLog().AddLog(SharedConst.ACTION_EDITWORKPLAN,
                    "Merge workplan changes ", (int)XTCore.Constants.DATATYPE_EMPLOYEE,
                    workplanEntry.EmployeeID, logBefore, logAfter);
            }

            // Saves all debit and absence changes of the loop at once, whether they were logged or
            // not.
            ent.SaveChanges();
        }
    }
}
