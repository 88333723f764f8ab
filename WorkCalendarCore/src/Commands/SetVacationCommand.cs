/*
 * Books vacation for one employee over an inclusive date range in two passes over the same days.
 * The first pass counts how many vacation days the range costs and rejects the range if the
 * employee's balance is too small; only then is the balance reduced and stored. The second pass
 * books each day's debit hours as vacation hours, adjusts overtime and saves the record. Two log
 * entries record the employee and the day lists before and after. Undo is not supported.
 */
using System.Security;
using System.ComponentModel.DataAnnotations;
using System;
using XTCore.Commands;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.Employees;
using WorkCalendarInterface.DataContracts;
using XTModel;
using WorkCalendarCore.Repositories;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class SetVacationCommand : ICommand
    {
        protected WorkCalendarApp _app;
        protected VacationData _data;

        public static SetVacationCommand Create(WorkCalendarApp app, VacationData data)
        {
            return new SetVacationCommand(app, data);
        }

        public SetVacationCommand(WorkCalendarApp app, VacationData data)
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
            string logActionBefore = InterfaceTools.LogThis(employee, typeof(EmployeeData));

            reposHours hourRepos = _app.GetHoursStore();

            // Only days with debit hours count, so days off cost nothing. A Monday-to-Friday range
            // of working days with LastDayHalf set costs 4.5 days.
            decimal vacationNeeded = 0m;
            DateTime day = _data.Start;
            while (day <= _data.End)
            {
                if (_app.GetDayHours(_data.EmployeeID, day, true).DebitHours > 0m)
                {
                    if (day == _data.End && _data.LastDayHalf)
                    {
                        vacationNeeded += 0.5m;
                    }
                    else
                    {
                        vacationNeeded += 1m;
                    }
                }
                
                
                
                day = day.AddDays(1.0);
            }

            // This check runs before any record or balance changes, so a rejected range leaves
            // everything as it was.
            if (employee.VacationDaysLeft < vacationNeeded)
                throw new ApplicationException(String.Format(WorkCalendarStrings.Strings.Error_NotEnoughVacationLeft, vacationNeeded, employee.VacationDaysLeft));

            // The employee is stored here, before any day is written. The first log snapshot was
            // taken earlier, so the log entry shows the deduction.
            employee.VacationDaysLeft -= vacationNeeded;

            employee.UpdateInDB();

            var before = new System.Collections.Generic.List<HoursDayData>();
            var after = new System.Collections.Generic.List<HoursDayData>();

            day = _data.Start;
            while (day <= _data.End)
            {
                HoursDayData temp = _app.GetDayHours(_data.EmployeeID, day, true);
                before.Add(temp.Clone());
                temp.Remark = _data.Remark;
                temp.VacationHours = temp.DebitHours;
                if (day == _data.End && _data.LastDayHalf)
                {
                    // Halving applies only to the last day and only when LastDayHalf is set,
                    // matching the 0.5 counted above: 8 debit hours give 4 vacation hours.
                    temp.VacationHours = temp.DebitHours / 2;
                } 
                after.Add(temp.Clone());

                // Overtime is adjusted by the booked vacation hours, including the halved value on
                // a half last day.
                employee.HandleOvertime(day, temp.VacationHours, _app.XTApp);

                hourRepos.SaveHours(temp,true);
                day = day.AddDays(1.0);
            }

            string logActionAfter = InterfaceTools.LogThis(employee, typeof(EmployeeData));

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERVACATION, "Set vacation for employee: " + employee.Login, XTCore.Constants.DATATYPE_EMPLOYEE, employee.AutoID, logActionBefore, logActionAfter);

            var logActionBefore2 = InterfaceTools.LogThis(before, typeof(HoursDayData));
            var logActionAfter2 = InterfaceTools.LogThis(after, typeof(HoursDayData));

            _app.XTApp.GetLog().AddLog(SharedConst.ACTION_ENTERVACATION, "Set vacation for employee: " + employee.Login + ". Log day list ", XTCore.Constants.DATATYPE_EMPLOYEE, employee.AutoID, logActionBefore2, logActionAfter2);
        }

        public void Undo()
        {
            throw new NotSupportedException();
        }

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_AddVacation; }
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETVACATION;
        }
    }

}
