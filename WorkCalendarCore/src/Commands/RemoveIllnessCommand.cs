/*
 * Clears the illness hours of one employee for every day from Start to End inclusive. Each day's
 * negated ill hours go to the employee's HandleOvertime, then the day is saved with a zero. It
 * writes two log entries: one with employee snapshots from before and after, and one with the list
 * of day records before and after editing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using WorkCalendarCore.Repositories;
using WorkCalendarInterface.DataContracts;
using XTCore.Commands;
using XTCore.Employees;
using System;
using DalteRen;

namespace WorkCalendarCore.Commands
{
	public partial class RemoveIllnessCommand : ICommand
	{
		protected WorkCalendarApp _app;
		protected VacationData _data;

		public static RemoveIllnessCommand Create(WorkCalendarApp app, VacationData data)
		{
			RemoveIllnessCommand command = new RemoveIllnessCommand(app, data);
			return command;
		}

		public RemoveIllnessCommand(WorkCalendarApp app, VacationData data)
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

			ICollection<HoursDayData> illnessDaysBeforEdit = new List<HoursDayData>();
			ICollection<HoursDayData> illnessDaysAfterEdit = new List<HoursDayData>();

			var reposHours = _app.GetHoursStore();

			// Both ends are inclusive; when End is before Start no day is touched and only the log
			// entries are written.
			for (DateTime day = _data.Start; day <= _data.End; day = day.AddDays(1))
			{
				HoursDayData hoursDataDay = _app.GetDayHours(_data.EmployeeID, day, true);
				// Cloned before editing so the log keeps the unedited values.
				illnessDaysBeforEdit.Add(hoursDataDay.Clone());

				// The remark is overwritten on every day of the range, including days that had no
				// illness.
				hoursDataDay.Remark = _data.Remark;

				// In case illness is negative (from overtime days) we save it in the overtime account again
				emp.HandleOvertime(day, -(hoursDataDay.IllHours), _app.XTApp);

				hoursDataDay.IllHours = 0;
				illnessDaysAfterEdit.Add(hoursDataDay.Clone());

				reposHours.SaveHours(hoursDataDay, true);
			}

			// Taken after the loop so it reflects whatever HandleOvertime changed on emp.
			var newEmpLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

			_app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEILLNESS, "Remove illness for employee: " + emp.Login, (int)XTCore.Constants.DATATYPE_EMPLOYEE, emp.AutoID, oldEmpLog, newEmpLog);

			string logIllnessDaysBeforEdit = InterfaceTools.LogThis(illnessDaysBeforEdit, typeof(HoursDayData));
			string logIllnessDaysAfterEdit = InterfaceTools.LogThis(illnessDaysAfterEdit, typeof(HoursDayData));

			// This entry is about day records, not one employee, so data type and ID are passed as
			// 0.
			_app.XTApp.GetLog().AddLog(SharedConst.ACTION_REMOVEILLNESS, "Remove illness for employee: " + emp.Login + " Log days datas", 0, 0, logIllnessDaysBeforEdit, logIllnessDaysAfterEdit);
		}

		public short GetActionID()
		{
			return (int)WorkCalendarInterface.ActionID.ACTION_REMOVEILLNESS;
		}
	}
}
