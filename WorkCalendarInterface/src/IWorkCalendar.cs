/*
 * Declares the calendar operations: reading month hours, setting and removing holidays, vacation
 * and illness, saving a day, reading and writing work plans, the three filter-based exports, and
 * filling vacation. SetSessionData takes an untyped object and is the only member with no
 * counterpart in IWorkCalendarService.
 */
using System;
using System.Collections.Generic;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarInterface
{
    public interface IWorkCalendar
    {
        ICollection<HoursDayData> GetMonthHours(int employeeID, int year, int month);

        void SetSessionData(object sessionData);

        /// <summary>
        /// The repeat count is an int here, while RemoveHoliday takes only the date and the text.
        /// </summary>
        void SetHoliday(DateTime holiday, int repeat, string text);

        void RemoveHoliday(DateTime holiday, string text);

        void SetVacation(VacationData data);

        void RemoveVacation(VacationData data);

        void SetIllness(VacationData data);

        void RemoveIllness(VacationData data);

        void SaveDay(HoursDayData day);

        ICollection<WorkplanData> GetWorkplan(int employeeID);

        void SetWorkplan(int employeeID, IEnumerable<WorkplanData> workplan);

        ExportResult ExportHours(HoursExportFilter filter);

        ExportResult CalculateHours(HoursExportFilter filter);

        ExportResult SessionList(SessionListFilter filter);

        void FillVacation(IEnumerable<int> empIDs, bool undo);
    }
}
