/*
 * Records illness for one employee over an inclusive date range. For each day, the hours record
 * gets the remark and has its full debit hours booked as illness hours, the employee's overtime is
 * adjusted for that day, and the record is saved. The employee is logged before and after the loop
 * because the overtime handling can change it. A second log entry holds the per-day before and
 * after lists. Undo is not supported.
 */
using System.Security;
using System.ComponentModel.DataAnnotations;
using System;
using XTCore.Commands;
using DalteRen;
using XTCore.Employees;
using WorkCalendarInterface.DataContracts;
using XTModel;
using WorkCalendarCore.Repositories;
using DalteRen.DataContracts;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class SetIllnessCommand : ICommand
    {
        protected WorkCalendarApp _app;
        protected VacationData _data;

        public static SetIllnessCommand Create(WorkCalendarApp app, VacationData data)
        {
            return new SetIllnessCommand(app, data);
        }

        public SetIllnessCommand(WorkCalendarApp app, VacationData data)
        {
            _data = data;
            _app = app;
        }

        public void Execute()
        {
            if (!_app.XTApp.Access.HasAccountancyAccess)
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            if (!InterfaceTools.IsMemoValid(_data.Remark))
                throw new ValidationException(CommonStrings.Strings.Error_InvalidMemo + ": " + InterfaceTools.GetInvalidMemoChars(_data.Remark));

            Employee employee = Employee.GetEmployee(_data.EmployeeID);
            // Taken before any day is processed, so the log shows the employee as it was before
            // the overtime adjustments.
            string logActionBefore = InterfaceTools.LogThis(employee, typeof(EmployeeData));

            reposHours hourRepos = _app.GetHoursStore();

            DateTime day = _data.Start;

            var before = new System.Collections.Generic.List<HoursDayData>();
            var after = new System.Collections.Generic.List<HoursDayData>();

            // Start and End are both included. If End is earlier than Start, no day changes, yet
            // both log entries are still written.
            while (day <= _data.End)
            {
                HoursDayData temp = _app.GetDayHours(_data.EmployeeID, day, true);
                before.Add(temp.Clone());
                temp.Remark = _data.Remark;
                // All expected hours of the day count as ill, so a day with 8 debit hours gets 8
                // ill hours and a day off gets 0.
                temp.IllHours = temp.DebitHours;
                after.Add(temp.Clone());

                employee.HandleOvertime(day, temp.IllHours, _app.XTApp);

                hourRepos.SaveHours(temp,true);
                day = day.AddDays(1.0);
            }

            string logActionAfter = InterfaceTools.LogThis(employee, typeof(EmployeeData));

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERILLNESS, "Enter illness for employee: " + employee.Login, XTCore.Constants.DATATYPE_EMPLOYEE, employee.AutoID, logActionBefore, logActionAfter);

            var logActionBefore2 = InterfaceTools.LogThis(before, typeof(HoursDayData));
            var logActionAfter2 = InterfaceTools.LogThis(after, typeof(HoursDayData));

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERILLNESS, "Enter illness for employee: " + employee.Login + ". Log day list ", 0, 0, logActionBefore2, logActionAfter2);
        }

        public void Undo()
        {
            throw new NotSupportedException();
        }

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_AddIllness; }
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETILLNESS;
        }
    }
}
