/*
 * Turns a holiday back into a normal workday for every employee with hours on that date, by
 * resetting each day's target hours and setting the remark. Undo writes the copies saved before
 * the change back to the store. Execute must run before Undo, because Undo only replays the copies
 * Execute collected in _changedHours.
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
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class RemoveHolidayCommand : ICommand
    {
        protected DateTime _holiday;
        protected string _remark;
        protected WorkCalendarApp _app;

        public static RemoveHolidayCommand Create(WorkCalendarApp app, DateTime holiday, string remark)
        {
            return new RemoveHolidayCommand(app,holiday,remark);
        }

        /// <summary>
        /// Holds copies of each day record taken before Execute changes it. Undo saves exactly
        /// these back, so the list stays empty until Execute runs.
        /// </summary>
        private List<HoursDayData> _changedHours = new List<HoursDayData>();

        public RemoveHolidayCommand(WorkCalendarApp app, DateTime holiday, string remark)
        {
            _holiday = holiday;
            _remark = remark;
            _app = app;
        }

        public void Execute()
        {
            if (!_app.XTApp.Access.HasAccountancyAccess)
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            // The remark is checked before any record is touched, so an invalid memo leaves
            // nothing changed.
            if (!InterfaceTools.IsMemoValid(_remark))
                throw new ValidationException(CommonStrings.Strings.Error_InvalidMemo + ": " + InterfaceTools.GetInvalidMemoChars(_remark));

            reposHours hourRepos = _app.GetHoursStore();
            var hours = hourRepos.GetDailyHours(_holiday);

            foreach (HoursDayData dayData in hours)
            {
                // The clone is taken before the assignments below. Otherwise the copy would hold
                // the new values and Undo would restore nothing.
                _changedHours.Add(dayData.Clone());
                // The target hours come from GetWorkdayDebitHours for this employee and date,
                // replacing whatever value the holiday left there.
                dayData.DebitHours = _app.GetWorkdayDebitHours(dayData.EmployeeID, _holiday);
                dayData.Remark = _remark;
                hourRepos.SaveHours(dayData,true);
            }

            string logActionHead = "Remove holiday at " + _holiday.ToShortDateString() + ". Remark: " + _remark;
            string logActionBefore = InterfaceTools.LogThis(_changedHours, typeof(HoursDayData));
            string logActionAfter = InterfaceTools.LogThis(hours, typeof(HoursDayData));

            // A single entry is logged after the loop. If a save fails, records already saved get
            // no log entry.
            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEHOLIDAY, logActionHead, 0, 0, logActionBefore, logActionAfter);
    
        }

        public void Undo()
        {
            reposHours hourRepos = _app.GetHoursStore();
            foreach (HoursDayData data in _changedHours)
            {
                hourRepos.SaveHours(data,true);
            }

            // The undo entry has no before state. Its after state is the list of restored copies.
            string logActionBefore = null;
            string logActionAfter = InterfaceTools.LogThis(_changedHours, typeof(HoursDayData));
            string logActionHead = "Undo Remove holiday at " + _holiday.ToShortDateString() + ". Remark: " + _remark;

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEHOLIDAY, logActionHead, 0, 0, logActionBefore, logActionAfter);
           
    
        }

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_RemoveHoliday; }
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_REMOVEHOLIDAY;
        }
    }
}
