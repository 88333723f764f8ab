/*
 * Removes one employee from the packages he is connected to, and records exactly what was removed
 * so that Undo can put it back. Execute needs a supervisor. It reads the connected package IDs,
 * keeps the employee's wage rows for those packages, and removes him inside one transaction. It
 * then compares the connections before and after, so _removedNodeIDs and _removedWages hold only
 * what actually went away. Undo reads these two lists, assigns the employee again and adds copies
 * of the wage rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using DalteRen;
using XTCore.Employees;
using XTModel;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable removal of an employee from the packages he is assigned to directly: the active
    /// ones, or all with withFinished (a package's sub-packages lose him too). Undo assigns him
    /// again and restores his package wages.
    /// </summary>
    public class EmployeeRemoveFromNodesCommand : ICommand
    {
        protected XTApplication _app;
        protected int _employeeID;
        protected bool _withFinished;
        /// <summary>
        /// Filled by Execute from the before/after difference rather than from the loop. Undo
        /// before Execute therefore finds this list and _removedWages empty, changes nothing and
        /// only writes a log entry.
        /// </summary>
        protected List<int> _removedNodeIDs = new List<int>();
        /// <summary>
        /// Wage rows read before the removal. Undo adds new rows carrying their values; it does not
        /// add these objects again.
        /// </summary>
        protected List<SAETZE> _removedWages = new List<SAETZE>();

        public static EmployeeRemoveFromNodesCommand Create(XTApplication app, int employeeID, bool withFinished)
        {
            return new EmployeeRemoveFromNodesCommand(app, employeeID, withFinished);
        }

        public EmployeeRemoveFromNodesCommand(XTApplication app, int employeeID, bool withFinished)
        {
            _app = app;
            _employeeID = employeeID;
            _withFinished = withFinished;
        }

        /// <summary>
        /// IDs of the packages the employee is connected to now, with null nodes skipped. Execute
        /// calls this before and after the removal, and treats the difference as removed.
        /// </summary>
        private List<int> ConnectedNodeIDs(Employee employee)
        {
            return employee.GetConnectedNodes(_app).Where(n => n != null).Select(n => n.AutoID).ToList();
        }

        public void Execute()
        {
            if (!_app.Access.IsSupervisor)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            Employee employee = Employee.GetEmployee(_employeeID);
            List<int> before = ConnectedNodeIDs(employee);
            Entities ent = XTDatabase.XTDatabase.GetContext();
            // Converted to int? because SOURCEID is nullable, so Contains in the query below
            // compares values of the same type.
            List<int?> nodeIDs = before.Select(id => (int?)id).ToList();
            // Package wages of the employee are deleted with the assignment; keep them for Undo.
            List<SAETZE> wages = ent.SAETZE.Where(s => s.SOURCETABLE == 3 && s.MITARBEITERID == _employeeID && nodeIDs.Contains(s.SOURCEID)).ToList();
            // All per-package removals are saved by one SaveChanges and committed together. If an
            // exception occurs before Commit, disposing the transaction leaves nothing committed.
            using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // Finished packages are skipped unless _withFinished is set. For example, with
                // before = {4, 7}, where 7 is finished and _withFinished is false, only 4 is
                // handled.
                foreach (UserPackage node in before.Select(id => _app.GetUserPackage(id)).Where(n => _withFinished || n.Actual))
                {
                    // An empty group list and this one employee ID, so only the employee is
                    // targeted.
                    node.EnsureGroupsEmployeesRemoved(ent, Enumerable.Empty<int>(), new[] { _employeeID });
                }
                ent.SaveChanges();
                transaction.Commit();
            }
            // Example: before = {4, 7, 9} and connected afterwards = {9} gives _removedNodeIDs =
            // {4, 7}.
            _removedNodeIDs = before.Except(ConnectedNodeIDs(employee)).ToList();
            // Keeps only the wages of packages that actually lost the employee, so that Undo adds
            // no second wage where he stayed.
            _removedWages = wages.Where(s => _removedNodeIDs.Contains(s.SOURCEID ?? 0)).ToList();
            // The log pairs the full former list with the list that remains.
            _app.GetLog().AddLog(GetActionID(), "Remove employee " + employee.Login + " from nodes", Constants.DATATYPE_EMPLOYEE, _employeeID,
                InterfaceTools.LogThis(before), InterfaceTools.LogThis(before.Except(_removedNodeIDs).ToList()));
        }

        public void Undo()
        {
            if (!_app.Access.IsSupervisor)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            Entities ent = XTDatabase.XTDatabase.GetContext();
            using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // Assigns the employee again to exactly the packages that Execute recorded.
                foreach (int id in _removedNodeIDs)
                {
                    _app.GetUserPackage(id).EnsureGroupsEmployeesAdded(ent, Enumerable.Empty<int>(), new[] { _employeeID });
                }
                foreach (SAETZE w in _removedWages)
                {
                    // Adds a new entity with the copied columns instead of the stored one.
                    ent.SAETZE.Add(new SAETZE { SOURCEID = w.SOURCEID, SOURCETABLE = w.SOURCETABLE, MITARBEITERID = w.MITARBEITERID, VALIDFROM = w.VALIDFROM,
                        VALIDUNTIL = w.VALIDUNTIL, STUNDENSATZINTERN = w.STUNDENSATZINTERN, STUNDENSATZEXTERN = w.STUNDENSATZEXTERN });
                }
                // Assignments and wages are saved and committed together.
                ent.SaveChanges();
                transaction.Commit();
            }
            _app.GetLog().AddLog(GetActionID(), "Undo action: remove employee from nodes", Constants.DATATYPE_EMPLOYEE, _employeeID, string.Empty, InterfaceTools.LogThis(_removedNodeIDs));
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_RemoveEmpFromNodes; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_REMOVEEMPFROMNODES;
        }
    }
}
