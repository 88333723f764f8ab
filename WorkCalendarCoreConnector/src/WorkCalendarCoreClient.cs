/*
 * Implements the calendar interface by forwarding each call to the WorkCalendarApp bound to the
 * session's XTApplication. SetSessionData must run first, since every other method reads _app
 * directly or through WCApp. Changes such as holidays, vacations, illness, saved days, vacation
 * filling, workplans and overtime run as commands through XTCallHelper.ExecuteCommand with a
 * Create factory, the application and the arguments. Exports, session lists and workplans are read
 * from the app object directly.
 */
using System;
using System.Collections.Generic;
using WorkCalendarCore;
using WorkCalendarCore.Commands;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using XTCore;
using DalteRen;
using CH = XTCore.XTCallHelper;

namespace WorkCalendarCoreConnector
{
    public class WorkCalendarCoreClient : IWorkCalendar
    {
        protected XTApplication _app;
        /// <summary>
        /// Resolved again on every access, so it follows whatever _app the last SetSessionData call
        /// stored.
        /// </summary>
        protected WorkCalendarApp WCApp => WorkCalendarApp.GetInstance(_app);

        public ICollection<HoursDayData> GetMonthHours(int employeeID, int year, int month)
        {
            // The cast to a Func of three ints selects the GetMonthHours method group for
            // CallFunction, which then receives the three arguments separately.
            return DalteRen.CallHelper.CallFunction((Func<int, int, int, List<HoursDayData>>)WCApp.GetMonthHours, employeeID, year, month);
        }

        public void SetSessionData(object sessionData)
        {
            // A null or non-XTApplication argument becomes null here, and the field keeps that
            // null even though the next line throws.
            _app = sessionData as XTApplication;
            if (_app == null)
                throw new ArgumentException($"SessionData object not correct.");
        }

        public void SetHoliday(DateTime holiday, int repeat, string text)
        {
            CH.ExecuteCommand(SetHolidayCommand.Create, _app, WCApp, holiday, repeat, text);
        }

        public void RemoveHoliday(DateTime holiday, string text)
        {
            CH.ExecuteCommand(RemoveHolidayCommand.Create, _app, WCApp, holiday, text);
        }

        public void SetVacation(VacationData data)
        {
            CH.ExecuteCommand(SetVacationCommand.Create, _app, WCApp, data);
        }

        public void RemoveVacation(VacationData data)
        {
            CH.ExecuteCommand(RemoveVacationCommand.Create, _app, WCApp, data);
        }

        public void SetIllness(VacationData data)
        {
            CH.ExecuteCommand(SetIllnessCommand.Create, _app, WCApp, data);
        }

        public void RemoveIllness(VacationData data)
        {
            CH.ExecuteCommand(RemoveIllnessCommand.Create, _app, WCApp, data);
        }

        public ExportResult ExportHours(HoursExportFilter filter)
        {
            return WCApp.ExportHours(filter);
        }

        public ExportResult CalculateHours(HoursExportFilter filter)
        {
            // Returns the ExportResult the overtime command holds in Result after it has executed.
            return CH.ExecuteCommand(CalculateOvertimeCommand.Create, _app, WCApp, filter).Result;
        }

        public void SaveDay(HoursDayData day)
        {            
            CH.ExecuteCommand(SaveHoursCommand.Create, _app, WCApp, day);
        }

        public ExportResult SessionList(SessionListFilter filter)
        {
            return WCApp.SessionList(filter);
        }
        public void FillVacation(IEnumerable<int> empIDs, bool undo)
        {
            CH.ExecuteCommand(FillVacationCommand.Create, _app, WCApp, empIDs, undo);
        }
        public ICollection<WorkplanData> GetWorkplan(int employeeID)
        {
            return WCApp.GetWorkplan(employeeID);
        }
        public void SetWorkplan(int employeeID, IEnumerable<WorkplanData> workplan)
        {
            // Here the workplan and employee come before WCApp in the argument list.
            CH.ExecuteCommand(WorkplanSaveCommand.Create, _app, workplan, employeeID, WCApp);
        }
    }
}
