/*
 * Adds up each selected employee's overtime change over a period, writes the new balance and end
 * date back to the employee, exports the period's hours for each one and logs the change. Execute
 * merges the filter's employee IDs with the members of its groups. For each employee it continues
 * from the day after the stored OvertimeDate, sums the daily hours through PeriodTo and saves.
 * Before each change it records the previous balance and date in _undoData, which Undo replays, so
 * Undo needs Execute to have run on the same instance first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTCore;
using XTCore.Commands;
using XTCore.Employees;
using WorkCalendarInterface.DataContracts;
using DalteRen;
using DalteRen.DataContracts;
using WorkCalendarStrings;

namespace WorkCalendarCore.Commands
{
	public class CalculateOvertimeCommand : ICommand
	{
		protected WorkCalendarCore.WorkCalendarApp _app;
		protected WorkCalendarInterface.DataContracts.HoursExportFilter _filter;
		public WorkCalendarInterface.DataContracts.ExportResult Result;
		/// <summary>
		/// Cleared at the start of every Execute, so Undo only reverts the most recent Execute on
		/// this instance.
		/// </summary>
		protected List<CalculateOvertimeCommand.UndoSet> _undoData = new List<CalculateOvertimeCommand.UndoSet>();	// Used to enable Undo

		public static CalculateOvertimeCommand Create(WorkCalendarApp app,
																					WorkCalendarInterface.DataContracts.HoursExportFilter filter
																					)
		{
			CalculateOvertimeCommand command = new CalculateOvertimeCommand(app, filter);
			return command;
		}

		public CalculateOvertimeCommand(WorkCalendarApp app,
																		 WorkCalendarInterface.DataContracts.HoursExportFilter filter)
		{
			_app = app;
			_filter = filter;
			Result = new WorkCalendarInterface.DataContracts.ExportResult();

		}

		#region ICommand implementation
		public void Execute()
		{
			if (!_app.XTApp.Access.HasAccountancyAccess)
			{
				throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
			}

			Result.ExportDataEntrys = new List<WorkCalendarInterface.DataContracts.ExportEntry>();

			_undoData.Clear();

			DateTime periodFrom = _filter.PeriodFrom;

			List<int> employeeIDs = new List<int>();
			employeeIDs.AddRange(_filter.EmpIDs);
			_filter.GroupIDs.ForEach(groupID =>
			{
				employeeIDs.AddRange(Group.GetGroup(groupID).EmployeeIDs);
			});
			// An employee listed directly and also through a group is processed only once.
			employeeIDs = employeeIDs.Distinct().ToList();

			foreach (int empID in employeeIDs)
			{
				Employee emp = Employee.GetEmployee(empID);
				string oldLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

				// Remembered so Undo can restore a null date rather than the day-before date set
				// just below.
				bool hadNoDate = !emp.OvertimeDate.HasValue;
				if (!emp.OvertimeDate.HasValue)
				{
					// The day before PeriodFrom is stored so the check below passes and the sum
					// starts at PeriodFrom; e.g. PeriodFrom 1 Feb gives OvertimeDate 31 Jan.
					emp.OvertimeDate = _filter.PeriodFrom.AddDays(-1);
					periodFrom = _filter.PeriodFrom;
				}
				else
				{
					// With a stored date the filter's PeriodFrom is ignored: an OvertimeDate of 31
					// Jan makes the sum start on 1 Feb.
					periodFrom = emp.OvertimeDate.Value.AddDays(1);
				}
				// Both sides differ only when the stored date, or PeriodFrom in the no-date case,
				// carries a time of day, so dates must be at midnight. If this throws, employees
				// earlier in the loop are already saved and listed in _undoData.
				if (emp.OvertimeDate.GetValueOrDefault().Date.AddDays(1) != periodFrom)
					throw new ArgumentOutOfRangeException(WorkCalendarStrings.Strings.Error_OvertimeDateDoesNotMatch);

				// Save current state for undo
				CalculateOvertimeCommand.UndoSet undoEntry = new CalculateOvertimeCommand.UndoSet()
				{
					EmployeeID = empID,
					UndoOvertime = emp.OvertimeAccount,
					UndoDate = emp.OvertimeDate.GetValueOrDefault(),
					UndoDateWasEmpty = hadNoDate,
				};
				// Recorded before the database update, so Undo can also revert this employee.
				_undoData.Add(undoEntry);

				// Collect update value from dayHours
				decimal OvertimeSum = 0;
				// Inclusive of PeriodTo. If periodFrom is already past PeriodTo, the loop does not
				// run, the sum stays 0 and OvertimeDate is still set to PeriodTo.
				for (DateTime day = periodFrom; day <= _filter.PeriodTo; day = day.AddDays(1))
				{
					HoursDayData hours = _app.GetDayHours(emp.AutoID, day, false);
					// Example: Credit 9, Debit 8 and no ill, vacation or special hours adds +1 for
					// that day; a day with Credit 6 and Debit 8 adds -2.
					OvertimeSum += hours.IllHours + hours.VacationHours + hours.SpecialHours + hours.CreditHours - hours.DebitHours;
				}

				// Update employee for Overtime in accountant tab
				emp.OvertimeAccount += OvertimeSum;
				emp.OvertimeDate = _filter.PeriodTo;
				emp.UpdateInDB();

				// The export covers the filter's whole period, not the employee-specific start
				// used for the sum.
				var exportEntry = new WorkCalendarInterface.DataContracts.ExportEntry
				{
					EmployeeID = empID,
					Data = _app.ExportHours(_filter.PeriodFrom, _filter.PeriodTo, empID, _filter.XslFilePath),
				};

				Result.ExportDataEntrys.Add(exportEntry);

				// Save log entry
				string newLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));
				// The message uses the employee-specific start date and the balance saved in the
				// undo entry as the value before.
				string entrypoint = "Calculation of Overtime from " + periodFrom.ToShortDateString() + " to " + _filter.PeriodTo.ToShortDateString()
										+ " for " + emp.Login + ". Overtime before: " + undoEntry.UndoOvertime.DurationToStr();
				entrypoint += " Overtime after " + emp.OvertimeAccount.DurationToStr();
				_app.XTApp.GetLog().AddLog(SharedConst.ACTION_CALCHOURACCOUNT, entrypoint, (int)Constants.DATATYPE_EMPLOYEE, emp.AutoID, oldLog, newLog);
			}
		}

		/// <summary>
		/// Restores the saved absolute balance and date. Any change made to these fields after
		/// Execute is overwritten.
		/// </summary>
		public void Undo()
		{
			foreach (var undoSet in _undoData)
			{
				Employee emp = Employee.GetEmployee(undoSet.EmployeeID);
				string oldLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

				emp.OvertimeAccount = undoSet.UndoOvertime;
				emp.OvertimeDate = undoSet.UndoDateWasEmpty ? (DateTime?)null : undoSet.UndoDate;
				emp.UpdateInDB();

				string newLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));

				_app.XTApp.GetLog().AddLog(SharedConst.ACTION_CALCHOURACCOUNT, "Undo Overtime for emplyoee" + emp.Login, (int)Constants.DATATYPE_EMPLOYEE, emp.AutoID, oldLog, newLog);
			}
		}

		public string Header
		{
			get { return WorkCalendarStrings.Strings.Caption_CalculateOvertime; }
		}
		#endregion

		public short GetActionID()
		{
			return (int)WorkCalendarInterface.ActionID.ACTION_CALCOVERTIME;
		}

		/// <summary>
		/// One employee's overtime balance and date as they were before Execute changed them.
		/// </summary>
		protected class UndoSet
		{
			public int EmployeeID { get; set; }
			public decimal UndoOvertime { get; set; }
			public DateTime UndoDate { get; set; }
			public bool UndoDateWasEmpty { get; set; }
		}
	}
}
