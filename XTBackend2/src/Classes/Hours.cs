/*
 * Connects COM callers to the work-calendar view model. GetDay loads a whole month of hours for
 * one employee from server instance 0 and picks out the requested day. SetIllness and SetVacation
 * each build a vmVacationData for a date range and execute the matching calendar command. Both
 * look the employee up by AutoID in VMTools.Default.AllEmployees, and both report exceptions as
 * ErrInfo number 42 instead of throwing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using XTBackend2.Helper;
namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("45FCA99B-1BD7-4856-B3BF-59B0CEF46693")]
    [ComVisible(true)]
    public class Hours :  BaseCOM,Interfaces.IHours
    {
        #region " -- Felder --"


        #endregion
        #region " -- Konstructoren --"
        public Hours()
        {

        }
        #endregion

        #region " -- Eigenschaften --"
        #endregion

        #region " -- Funktionen --"

        /// <summary>
        /// Fetches the month from the date's year and month, then keeps the entry whose Date equals
        /// the argument exactly. A date carrying a time of day matches only an entry with that same
        /// time. With no match, null is passed to HoursDay. With more than one match,
        /// SingleOrDefault throws, and that exception is not caught here.
        /// </summary>
        public HoursDay GetDay(DateTime date, int employeeId)
        {
            return new HoursDay(WorkCalendarViewModel.WorkCalCurrentServer.Instance(0).Server.GetMonthHours(employeeId, date.Year, date.Month)
                                .SingleOrDefault(h => { return h.Date == date; }));
        }

        /// <summary>
        /// If no employee has that AutoID, Employee is left unset on the vacation data and the
        /// illness command is still executed. Start and end are passed as given, with no check of
        /// their order.
        /// </summary>
        public ErrInfo SetIllness(int employeeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                WorkCalendarViewModel.ViewModel.vmVacationData newVacation = new WorkCalendarViewModel.ViewModel.vmVacationData();
                XTViewModel.UIEmployee emp = XTViewModel.VMTools.Default.AllEmployees.FirstOrDefault(e => { return (e.Employee.AutoID == employeeId); });
                if (emp != null && emp.Employee != null)
                    newVacation.Employee = emp.Employee;
                newVacation.Start = startDate;
                newVacation.End = endDate;

                XTViewModel.UIApplication.ExecuteCommand(new WorkCalendarViewModel.VMCommand.SetIllnessCommand(newVacation));   
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            } 
            return new ErrInfo();
        }
        /// <summary>
        /// Same lookup and range handling as SetIllness. The halfday flag goes into LastDayHalf, so
        /// it affects the last day of the range.
        /// </summary>
        public ErrInfo SetVacation(int employeeId, DateTime startDate, DateTime endDate, bool halfday)
        {
            try
            {
                WorkCalendarViewModel.ViewModel.vmVacationData newVacation = new WorkCalendarViewModel.ViewModel.vmVacationData();
                XTViewModel.UIEmployee emp = XTViewModel.VMTools.Default.AllEmployees.FirstOrDefault(e => { return (e.Employee.AutoID == employeeId); });
                if (emp != null && emp.Employee != null)
                    newVacation.Employee = emp.Employee;
                newVacation.Start = startDate;
                newVacation.End = endDate;
                newVacation.LastDayHalf = halfday;

                XTViewModel.UIApplication.ExecuteCommand(new WorkCalendarViewModel.VMCommand.SetVacationCommand(newVacation));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            } 
            return new ErrInfo();
        }

        #endregion

        #region " -- Interfaces --"

        #endregion

    }

}
