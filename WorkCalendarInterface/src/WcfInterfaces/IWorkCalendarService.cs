/*
 * Exposes the IWorkCalendar operations as a WCF service contract. Each of the 14 operations
 * matches an IWorkCalendar member of the same name, with an extra leading int handle;
 * SetSessionData is the one member left out.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarInterface.WcfInterfaces
{
    /// <summary>
    /// Operation names must stay unique, because WCF rejects overloaded operation names unless each
    /// is given an explicit Name.
    /// </summary>
    [ServiceContract()]
    public interface IWorkCalendarService
    {
        [OperationContract()]
        ICollection<HoursDayData> GetMonthHours(int handle, int employeeID, int year, int month);

        [OperationContract()]
        void SetHoliday(int handle, System.DateTime holiday, int repeat, string text);

        [OperationContract()]
        void RemoveHoliday(int handle, System.DateTime holiday, string text);

        [OperationContract()]
        void SetVacation(int handle, VacationData data);

        [OperationContract()]
        void RemoveVacation(int handle, VacationData data);

        [OperationContract()]
        void SetIllness(int handle, VacationData data);

        [OperationContract()]
        void RemoveIllness(int handle, VacationData data);

        [OperationContract()]
        ExportResult ExportHours(int handle, HoursExportFilter filter);

        [OperationContract()]
        ExportResult CalculateHours(int handle, HoursExportFilter filter);

        [OperationContract()]
        void SaveDay(int handle, HoursDayData day);

        [OperationContract()]
        ExportResult SessionList(int handle, SessionListFilter filter);

        [OperationContract()]
        void FillVacation(int handle, IEnumerable<int> empIDs, bool undo);

        [OperationContract()]
        ICollection<WorkplanData> GetWorkplan(int handle, int employeeID);

        /// <summary>
        /// After the handle, the parameter order matches IWorkCalendar.SetWorkplan: the employee ID
        /// first, then the periods.
        /// </summary>
        [OperationContract()]
        void SetWorkplan(int handle, int employeeID, IEnumerable<WorkplanData> workplan);
    }
}
