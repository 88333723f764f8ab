/*
 * Marks one calendar day as a holiday for a run of years. Execute checks access and the remark,
 * then, for each year, zeroes the debit hours of every hours record the store returns for that
 * day, stamps the remark on it and saves it. Copies taken before each change are kept in
 * _changedHours, and Undo saves those copies back to restore the old hours. Both methods write
 * before and after snapshots to the application log. Undo only has the records Execute collected,
 * so Execute must run first.
 */
using System.Security;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System;
using XTCore.Commands;
using DalteRen;
using DalteRen.DataContracts;
using WorkCalendarCore.Repositories;
using WorkCalendarInterface.DataContracts;
using XTCore.Encryption;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class SetHolidayCommand : ICommand
    {
        protected DateTime _holiday;
        protected int _repeat;
        protected string _remark;
        protected WorkCalendarApp _app;

        public static SetHolidayCommand Create(WorkCalendarApp app, DateTime holiday, int repeat, string remark)
        {
            return new SetHolidayCommand(app, holiday, repeat, remark);
        }

        /// <summary>
        /// Pre-change copies of every record Execute alters; Undo saves these back, so each one is
        /// cloned before any field is zeroed.
        /// </summary>
        private List<HoursDayData> _changedHours = new List<HoursDayData>();

        public SetHolidayCommand(WorkCalendarApp app, DateTime holiday, int repeat, string remark)
        {
            _holiday = holiday;
            _repeat = repeat;
            _remark = remark;
            _app = app;
        }

        public void Execute()
        {
            if (!_app.XTApp.Access.HasAccountancyAccess)
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            if (!InterfaceTools.IsMemoValid(_remark))
                throw new ValidationException(CommonStrings.Strings.Error_InvalidMemo + ": " + InterfaceTools.GetInvalidMemoChars(_remark));

            if (XTLicence.Instance.LicenceTaker.ToLower().Contains("welridor"))
                throw new ApplicationException("This function is not suitable for welridor group.");                

            reposHours hourRepos = _app.GetHoursStore();
            ICollection<HoursDayData> before = new List<HoursDayData>();
            ICollection<HoursDayData> after = new List<HoursDayData>();
            DateTime currentDay = _holiday;

            // Runs _repeat times from the given year, so repeat 3 covers that day and the same day
            // one and two years later. A repeat of 0 or less changes nothing but still writes the
            // log entry. AddYears moves a leap day to the last day of February in years without
            // one.
            for (int i = 0; i < _repeat; i++)
            {
                currentDay = _holiday.AddYears(i);
                var hours = hourRepos.GetDailyHours(currentDay);
                foreach (HoursDayData dayData in hours)
                {
                    // Two separate clones are taken before the mutation: one for the log and one
                    // for Undo.
                    before.Add(dayData.Clone());

                    _changedHours.Add(dayData.Clone());
                    dayData.DebitHours = decimal.Zero;
                    dayData.Remark = _remark;
                    hourRepos.SaveHours(dayData,true);

                    after.Add(dayData.Clone());
                }

            }

        string logActionBefore = InterfaceTools.LogThis(before, typeof(HoursDayData));
            string logActionAfter = InterfaceTools.LogThis(after, typeof(HoursDayData));

            // Logged under the SharedConst holiday constant, not the ActionID value that
            // GetActionID returns.
            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERHOLIDAY, "Set holiday at: " + _holiday.Date.ToString() + " for " + _repeat.ToString() + " years", 0, 0, logActionBefore, logActionAfter);
    
        }

        public void Undo()
        {
            reposHours hourRepos = _app.GetHoursStore();
            ICollection<HoursDayData> before = new List<HoursDayData>();
            foreach (HoursDayData data in _changedHours)
            {
                // The clone gets the holiday values so the log's before list shows the state being
                // undone, while the object saved is the pre-holiday copy from Execute.
                HoursDayData clone = data.Clone();
                before.Add(clone);

                clone.DebitHours = decimal.Zero;
                clone.Remark = _remark;
                hourRepos.SaveHours(data,true);
            }
            string logActionBefore = InterfaceTools.LogThis(before, typeof(HoursDayData));
            string logActionAfter = InterfaceTools.LogThis(_changedHours, typeof(HoursDayData));

            string logActionHead = "Undo Enter holiday at " + _holiday.ToShortDateString() + " for " + _repeat.ToString() + " years. Remark; " + _remark;

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERHOLIDAY, logActionHead, 0, 0, logActionBefore, logActionAfter);
    
        }

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_AddHoliday; }
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETHOLIDAY;
        }
    }
}
