/*
 * Saves one employee's hours for a day as an undoable command. Execute checks accountancy access
 * and the app's debit-hours rule, then keeps the stored day so it can be restored. It then saves
 * the new hours and logs both states. Undo writes the kept copy back and logs the states the other
 * way round, so it depends on Execute having run first.
 */
using System.Security;
using System;
using XTModel;
using DalteRen;
using XTCore.Commands;
using WorkCalendarCore.Repositories;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class SaveHoursCommand : ICommand
    {
        protected WorkCalendarApp _app;
        protected HoursDayData _hours;
        /// <summary>
        /// Only Execute fills this, reading it from the store before saving. Undo writes it back,
        /// so Undo needs a prior Execute.
        /// </summary>
        protected HoursDayData _originalHours;

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_EditHours; }
        }

        public static SaveHoursCommand Create(WorkCalendarApp app, HoursDayData hours)
        {
            return new SaveHoursCommand(app, hours);
        }

        public SaveHoursCommand(WorkCalendarApp app, HoursDayData hours)
        {
            _hours = hours;
            _app = app;
        }

        public void Execute()
        {
            if (!_app.XTApp.Access.HasAccountancyAccess)
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            // This check runs before anything is read or written, so a failed check leaves the
            // store and the log untouched.
            if (!_app.CheckDebitHours(_hours))
                throw new ApplicationException(WorkCalendarStrings.Strings.Error_DebithoursUnmatchVacationOrIllHour);



            // This is read before SaveHours so it holds the earlier state for the same employee
            // and date. It serves as the log's before text and as the data Undo restores.
            _originalHours = _app.GetHoursStore().GetDay(_hours.EmployeeID, _hours.Date);
            string logActionBefore = InterfaceTools.LogThis(_originalHours, typeof(HoursDayData));

            string logActionAfter = InterfaceTools.LogThis(_hours, typeof(HoursDayData));

            _app.GetHoursStore().SaveHours(_hours,true);
            _app.XTApp.GetLog().AddLog((short)ActionID.ACTION_SAVEHOURS, "Saved hours at: " + _hours.Date.ToString(), (int)XTCore.Constants.DATATYPE_HOURS, _hours.AutoID, logActionBefore, logActionAfter);
    
        }

        public short GetActionID()
        {
            return 4500;
        }

        public void Undo()
        {
            if (!_app.XTApp.Access.HasAccountancyAccess)
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            string logActionBefore = InterfaceTools.LogThis(_hours, typeof(HoursDayData));

            string logActionAfter = InterfaceTools.LogThis(_originalHours, typeof(HoursDayData));

            // Before and after are swapped compared with Execute, because the edited hours are now
            // the state being replaced.
            _app.GetHoursStore().SaveHours(_originalHours,true);
            _app.XTApp.GetLog().AddLog((short)ActionID.ACTION_SAVEHOURS, "Undo Saved hours at: " + _hours.Date.ToString(), (int)XTCore.Constants.DATATYPE_HOURS, _hours.AutoID, logActionBefore, logActionAfter);
    
        }
    }
}
