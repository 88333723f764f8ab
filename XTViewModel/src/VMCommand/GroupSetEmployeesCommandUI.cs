using System;
using System.Collections.Generic;
using System.Linq;
using CommonStrings;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand 
{
	/// <summary>
	/// Undoable command that replaces the whole member list of one group, first on the server and
	/// then in the cached employee view models.
	/// </summary>
	public class GroupSetEmployeesCommandUI : UICommand
	{
		private GroupData _group;
		private List<EmployeeData> _employees;
		private List<int> _oldEmployeeIDs;

		// ================================================================
        /// <summary>
        /// Changes crew members of a group
        /// </summary>
        /// <param name="group">Group, whose crew will be changed</param>
		/// <param name="employees">New crew members</param>
		// ----------------------------------------------------------------
		public GroupSetEmployeesCommandUI(GroupData group, IEnumerable<EmployeeData> employees)
		{
			_group = group;
			// Copied into a list so the caller's sequence is read once and later changes to it do
			// not alter what Execute sends.
			_employees = employees.ToList();
		}


        // ================================================================
        /// <summary>
        /// Do the work in the server
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        // ----------------------------------------------------------------
        public bool Execute(int contextHandle)
		{
			_oldEmployeeIDs = _group.EmployeeIDs?.ToList() ?? new List<int>();
			// The server call comes first. If it throws, neither the group nor any employee view
			// model has been changed locally.
			CurrentServer.Instance(contextHandle).EmployeeMethods.SetGroupEmployees(_group.AutoID, _employees.Select(emp => emp.AutoID));
			// The group's ID list is replaced as a whole. An empty employee list therefore leaves
			// the group with no members.
			_group.EmployeeIDs = _employees.Select(em => em.AutoID);

			// ToList takes a snapshot, so the loop does not run over the live collection while
			// notifications go out.
			foreach (UIEmployee emp in VMTools.Default.ActiveEmployees.ToList())
			{
				// Add the group only to employees who are now members and lack it. This keeps
				// GroupIDs free of duplicates when the command runs again.
				if (_employees.Any(em => em.AutoID == emp.Employee.AutoID) &&  !emp.Employee.GroupIDs.Contains(_group.AutoID))
				{
					List<int> group = emp.Employee.GroupIDs.ToList();
					group.Add(_group.AutoID);
					emp.Employee.GroupIDs = group;
					// An empty property name tells bindings that every property of the employee
					// may have changed.
					emp.NotifyPropertyChanged(string.Empty);
				}
				
				// This check runs after the add branch. Only employees who hold the group but are
				// no longer in the member list lose it.
				if (emp.Employee.GroupIDs.Contains(_group.AutoID) && !_employees.Any(em => em.AutoID == emp.Employee.AutoID))
				{
					List<int> group = emp.Employee.GroupIDs.ToList();
					group.Remove(_group.AutoID);
					emp.Employee.GroupIDs = group;
					emp.NotifyPropertyChanged(string.Empty);
				}
			}

			// The same sync is repeated for AllEmployees, because ActiveEmployees and AllEmployees
			// are kept separately.
			foreach (UIEmployee emp in VMTools.Default.AllEmployees.ToList())
			{
				if(_employees.Any(em => em.AutoID == emp.Employee.AutoID) && !emp.Employee.GroupIDs.Contains(_group.AutoID))
				{
					List<int> group = emp.Employee.GroupIDs.ToList();
					group.Add(_group.AutoID);
					emp.Employee.GroupIDs = group;
					emp.NotifyPropertyChanged(string.Empty);
				}
				
				if (emp.Employee.GroupIDs.Contains(_group.AutoID) && !_employees.Any(em => em.AutoID == emp.Employee.AutoID))
				{
					List<int> group = emp.Employee.GroupIDs.ToList();
					group.Remove(_group.AutoID);
					emp.Employee.GroupIDs = group;
					emp.NotifyPropertyChanged(string.Empty);
				}
			}

            return true;
		}


        /// <summary>
        /// All commands have an ID (in Common.SharedConst).
        /// Every command should return this id.
        /// </summary>
        /// <returns></returns>
		// ----------------------------------------------------------------
		public short GetActionID()
		{ return SharedConst.ACTION_GROUPSETEMPLOYEES; }


        /// <summary>
        /// Get the description for the action.
        /// Should be overridden.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public string GetHeader()
		{
            return Strings.Header_GroupSetEmployees;
		}


        /// <summary>
        /// Call the corresponding undo function of the server.
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public bool Undo(int contextHandle)
		{
			// Undo depends on the server's last command being this one. The local group and
			// employee GroupIDs are then set back to the members held before Execute.
			CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_GROUPSETEMPLOYEES);
			_group.EmployeeIDs = _oldEmployeeIDs;
			foreach (UIEmployee emp in VMTools.Default.ActiveEmployees.ToList())
				RestoreMembership(emp);
			foreach (UIEmployee emp in VMTools.Default.AllEmployees.ToList())
				RestoreMembership(emp);
			return true;
		}

		private void RestoreMembership(UIEmployee emp)
		{
			bool member = _oldEmployeeIDs.Contains(emp.Employee.AutoID);
			if (member == emp.Employee.GroupIDs.Contains(_group.AutoID))
				return;
			List<int> group = emp.Employee.GroupIDs.ToList();
			if (member)
				group.Add(_group.AutoID);
			else
				group.Remove(_group.AutoID);
			emp.Employee.GroupIDs = group;
			emp.NotifyPropertyChanged(string.Empty);
		}
	}
}
