/*
 * Serves per-day hour records for one selected employee, caching a single month fetched from the
 * server and refilling it when a date outside the cache is requested. Changing the selected
 * employee or calling Invalidate empties the cache, so the next lookup reloads. GetWeekSummary
 * adds up a week's days through the same cache. A shared static instance exists beside per-context
 * instances, which use their own handle for every server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkCalendarInterface;
using DalteRen;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarViewModel.ViewModel
{
	public class vmHoursManager
	{
        protected static vmHoursManager _instance = new vmHoursManager();

        protected int _selectedEmpID;

        protected int _contextHandle;

        protected List<HoursDayData> _currentMonthCache = new List<HoursDayData>();

        public static vmHoursManager Instance
        {
            get { return vmHoursManager._instance; }
        }

        public int SelectedEmpID
        {
            get { return _selectedEmpID; }
            set 
            {
                // The cache is cleared before the ID changes, so no days of the previous employee
                // are returned.
                _currentMonthCache.Clear();
                this._selectedEmpID = value; 
            }
        }

        public vmHoursManager()
        {
        }

        public vmHoursManager(int contextHandle)
        {
            _contextHandle = contextHandle;
        }

        protected void LoadMonthForDate(DateTime date)
        {
            this._currentMonthCache.Clear();

            // Only the year and month of the date matter; e.g. 17 March fetches all of March.
            var hours = WorkCalCurrentServer.Instance(_contextHandle).Server.GetMonthHours(this._selectedEmpID, date.Year, date.Month);


            this._currentMonthCache.AddRange(hours);
        }

        public HoursDayData GetDay(DateTime date)
        {
            // A miss reloads once; if the server has no record for that day, the lookup returns
            // null.
            if ( !this._currentMonthCache.Any( hd => hd.Date.Date == date.Date) )
            {
                LoadMonthForDate(date);
            }
            return this._currentMonthCache.FirstOrDefault(hd => hd.Date.Date == date.Date);

        }

        public HoursDayData GetWeekSummary(DateTime firstDay)
        {
            // A Saturday start moves to the next Sunday. The loop then runs until the next Monday,
            // so a Monday start sums seven days and a Sunday start sums only that day.
            DateTime date = (firstDay.DayOfWeek == DayOfWeek.Saturday) ? 
                                firstDay.AddDays(1) : firstDay;

            // The summary carries the adjusted start date, which may differ from the one passed
            // in.
            HoursDayData hdd = new HoursDayData() { Date = date };

            do
            {
                // GetDay may return null, which counts as a day with no hours; a week across two
                // months reloads the cache at the border.
                HoursDayData day = this.GetDay(date) ?? new HoursDayData();

                hdd.CreditHours += day.CreditHours;
                hdd.DebitHours += day.DebitHours;
                hdd.IllHours += day.IllHours;
                hdd.SpecialHours += day.SpecialHours;
                hdd.VacationHours += day.VacationHours;

                date = date.AddDays(1);
            }
            while (date.DayOfWeek != DayOfWeek.Monday);

            return hdd;
        }

        public void Invalidate()
        {
            _currentMonthCache.Clear();
        }

        public void SaveDay(HoursDayData day)
        {
            // Saves through this manager's context, and does not clear the cache, so call
            // Invalidate to see the saved day.
            WorkCalCurrentServer.Instance(_contextHandle).Server.SaveDay(day);
        }



	}
}
