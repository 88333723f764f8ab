/*
 * Removes vacation from one employee's days from Start to End inclusive and gives the matching
 * vacation days back to the employee. A first pass counts the days to refund, then adds them to
 * VacationDaysLeft and saves the employee. A second pass re-reads each day, passes the negated
 * vacation hours to HandleOvertime, zeroes them, saves the day and collects before and after
 * copies for the two log entries.
 */
using System;
using System.Collections.Generic;
using WorkCalendarCore.Repositories;
using WorkCalendarInterface.DataContracts;
using XTCore;
using XTCore.Commands;
using XTCore.Employees;
using DalteRen;

namespace WorkCalendarCore.Commands
{
	public partial class RemoveVacationCommand : ICommand
	{
		protected WorkCalendarApp _app;
		protected VacationData _data;

		public static RemoveVacationCommand Create(WorkCalendarApp app, VacationData data)
		{
			RemoveVacationCommand command = new RemoveVacationCommand(app, data);
			return command;
		}

		public RemoveVacationCommand(WorkCalendarApp app, VacationData data)
		{
			_data = data;
			_app = app;
		}

		public void Execute()
		{
			if (!_app.XTApp.Access.HasAccountancyAccess)
			{
				throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
			}

			Employee emp = Employee.GetEmployee(_data.EmployeeID);

			var oldEmpLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

			ICollection<HoursDayData> vacationDaysBeforeEdit = new List<HoursDayData>();
			ICollection<HoursDayData> vacationDaysAfterEdit = new List<HoursDayData>();

			var reposHours = _app.GetHoursStore();

			// Counted before any day is edited, because the second loop sets VacationHours to 0.
			decimal vacDaysCharge = 0;
			for (DateTime day = _data.Start; day <= _data.End; day = day.AddDays(1))
			{
				HoursDayData hoursDataDay = _app.GetDayHours(_data.EmployeeID, day, true);
				if (hoursDataDay.VacationHours > 0)
				{
					// A day counts as a full vacation day when its vacation exceeds 60% of its
					// debit hours, otherwise as half. With Debit 8 the threshold is 4.8: 8
					// vacation hours refund 1 day and 4 refund 0.5. Days 8, 4 and 0 refund 1.5 in
					// total.
					if (hoursDataDay.VacationHours > (hoursDataDay.DebitHours * 0.6M))
						vacDaysCharge += 1;
					else
						vacDaysCharge += 0.5M;
				}
			}
			// The employee is saved before the day records change. A failure in the second loop
			// leaves the refund in place.
			emp.VacationDaysLeft += vacDaysCharge;
			emp.UpdateInDB();

			for (DateTime day = _data.Start; day <= _data.End; day = day.AddDays(1))
			{
				// Fetched again, since the first loop only read the values.
				HoursDayData hoursDataDay = _app.GetDayHours(_data.EmployeeID, day, true);
				vacationDaysBeforeEdit.Add(hoursDataDay.Clone());

				hoursDataDay.Remark = _data.Remark;
				// Called before zeroing so it reads the vacation hours being removed.
				emp.HandleOvertime(day, -(hoursDataDay.VacationHours), _app.XTApp);
				hoursDataDay.VacationHours = 0;
				vacationDaysAfterEdit.Add(hoursDataDay.Clone());

				reposHours.SaveHours(hoursDataDay, true);
			}

			var newEmpLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

			_app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEVACATION, "Remove vacation for employee: " + emp.Login, (int)XTCore.Constants.DATATYPE_EMPLOYEE, emp.AutoID, oldEmpLog, newEmpLog);

			string logVacationDaysBeforeEdit = InterfaceTools.LogThis(vacationDaysBeforeEdit, typeof(HoursDayData));
			string logVacationDaysAfterEdit = InterfaceTools.LogThis(vacationDaysAfterEdit, typeof(HoursDayData));

			_app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEVACATION, "Remove vacation for employee: " + emp.Login + " Log days datas", 0, 0, logVacationDaysBeforeEdit, logVacationDaysAfterEdit);
		}

		public short GetActionID()
		{
			return (int)WorkCalendarInterface.ActionID.ACTION_REMOVEVACATION;
		}
	}
}
