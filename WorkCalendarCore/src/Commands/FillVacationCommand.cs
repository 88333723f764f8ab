/*
 * Adds each listed employee's yearly vacation allowance (VacationDaysPA) to VacationDaysLeft, or
 * subtracts it when the undo flag is set, then saves and logs each employee. Execute keeps clones
 * of the employees taken before any change. Undo writes the cloned VacationDaysLeft back, so it
 * needs Execute to have run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkCalendarInterface.DataContracts;
using XTCore.Commands;
using XTCore;
using System.Diagnostics;
using XTCore.Employees;
using DalteRen;

namespace WorkCalendarCore.Commands
{
	public class FillVacationCommand : ICommand
	{
		private WorkCalendarApp _wcApp;
		private List<int> _empIDs;
		/// <summary>
		/// Set only in Execute, with snapshots taken before the vacation balance changes.
		/// </summary>
		private List<XTCore.Employees.Employee> _clonedEmployees;

		/// <summary>
		/// Chooses the direction of Execute (subtract instead of add). It is separate from the Undo
		/// method, which restores the snapshots.
		/// </summary>
		private bool _undo;

		public static FillVacationCommand Create(WorkCalendarApp app, IEnumerable<int> empIDs, bool undo)
		{
			var cmd = new FillVacationCommand(app, empIDs, undo);
			return cmd;
		}

		public FillVacationCommand(WorkCalendarApp app, IEnumerable<int> empIDs, bool undo)
		{
			_wcApp = app;
			// Copied into a list here, so later changes to the caller's sequence do not affect the
			// command.
			_empIDs = empIDs.ToList();
			_undo = undo;
		}

		#region ICommand Members

		public string Header
		{
			get { return WorkCalendarStrings.Strings.Caption_FillVacation; }
		}

		public void Execute()
		{
			if (!_wcApp.XTApp.Access.HasAccountancyAccess)
			{
				throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
			}

			List<Employee> EmployeesToFill = new List<Employee>(_empIDs.Count);
			_empIDs.ForEach(empID => EmployeesToFill.Add(Employee.GetEmployee(empID)));
			// Cloned before the loop changes anything, so each clone holds the balance that Undo
			// will restore.
			this._clonedEmployees = (from emp in EmployeesToFill select emp.Clone() as Employee).ToList();

			foreach (Employee emp in EmployeesToFill)
			{
				var oldLog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));
				// Built before the change, so "OldValue" shows the balance before Execute.
				string logMessage = (_undo ? "Removing " : "Adding ") + emp.VacationDaysPA + " to "
					+ emp.Login + " OldValue: " + emp.VacationDaysLeft;
				Trace.TraceInformation(logMessage);
				// Example: VacationDaysPA 25 and VacationDaysLeft 3 gives 28 when adding and -22
				// when subtracting; nothing stops the result going negative.
				if (_undo)
					emp.VacationDaysLeft -= emp.VacationDaysPA;
				else
					emp.VacationDaysLeft += emp.VacationDaysPA;
				emp.UpdateInDB();
				var newlog = InterfaceTools.LogThis(emp, typeof(DalteRen.DataContracts.EmployeeData));
				_wcApp.XTApp.GetLog().AddLog(SharedConst.ACTION_FILLVACATION, logMessage, (int)Constants.DATATYPE_EMPLOYEE, emp.AutoID, oldLog, newlog);
			}
		}

		public short GetActionID()
		{
			return (int)WorkCalendarInterface.ActionID.ACTION_FILLVACATION;
		}

		public void Undo()
		{
			foreach (Employee empSaved in _clonedEmployees)
			{
				Employee empCurrent = Employee.GetEmployee(empSaved.AutoID);
				var oldLog = InterfaceTools.LogThis(empCurrent, typeof(DalteRen.DataContracts.EmployeeData));

				string logMessage = "Undoing add/remoe " + empSaved.VacationDaysPA + " to " + empCurrent.Login + " OldValue: " + empCurrent.VacationDaysLeft;
				Trace.TraceInformation(logMessage);
				// Sets the saved absolute value instead of reversing the change. Only
				// VacationDaysLeft is restored, and later edits to it are lost.
				empCurrent.VacationDaysLeft = empSaved.VacationDaysLeft;
				empCurrent.UpdateInDB();

				var newlog = InterfaceTools.LogThis(empCurrent, typeof(DalteRen.DataContracts.EmployeeData));
				_wcApp.XTApp.GetLog().AddLog(SharedConst.ACTION_FILLVACATION, logMessage, (int)Constants.DATATYPE_EMPLOYEE, empCurrent.AutoID, oldLog, newlog);
			}
		}

		#endregion
	}
}
