/*
 * Deletes an employee as an undoable command. Execute checks staff delete access and snapshots the
 * employee. It refuses when the employee is connected to nodes, listing up to ten of their paths.
 * Otherwise, in one transaction, it removes the employee from each group, captures and removes its
 * wage rows, and deletes the employee. Undo re-inserts the employee, adds it back to the saved
 * groups and re-inserts the captured wages. _groupIdsToRemove and _wages carry this state from
 * Execute to Undo and are both filled inside Execute's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonStrings;
using XTCore.Employees;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTModel;

namespace XTCore.Commands
{
    public class EmloyeeDeleteCommand : ICommand
    {
        #region "Declarations"

        /// <summary>
        /// Loaded by Execute; Undo checks it for null before doing anything.
        /// </summary>
        protected Employee _deletedEmployee;

        protected int _employeeID;

        protected XTApplication _app;
        /// <summary>
        /// Holds only the wage rows that Undo re-creates; it is filled inside Execute's
        /// transaction.
        /// </summary>
        protected WageList _wages;
        /// <summary>
        /// A copy of the employee's group IDs taken before membership is removed, so Undo knows
        /// which groups to rejoin.
        /// </summary>
        protected IList<int> _groupIdsToRemove;
        #endregion


        #region Constructors

        public EmloyeeDeleteCommand(XTApplication app, int employeeID)
        {
            _employeeID = employeeID;
            _app = app;
        }

        #endregion

        #region Other Methods

        public void Execute()
        {
            if (!_app.Access.StaffColumns.HasDeleteAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            _deletedEmployee = Employee.GetEmployee(_employeeID);
            // The "before" snapshot is taken before the node check, so it is built even when the
            // delete is refused.
            string bef = InterfaceTools.LogThis(XTCore.Employees.EmployeeExtensions.GetEmployeeLists(_deletedEmployee), typeof(EmployeeLists));

            var nodeConnections = _deletedEmployee.GetConnectedNodes(_app);
            if(nodeConnections.Any())
            {
                string errMsg = Strings.Error_EmployeeContainsNodes + Environment.NewLine;
                // At most ten paths are added, each followed by a newline. For example, 25
                // connected nodes produce the error text plus the first ten paths.
                nodeConnections.Take(10).Select(node => node.Path.ToString() + Environment.NewLine).ToList().ForEach(nodePath => errMsg += nodePath);
                throw new ApplicationException(errMsg);
            }
            var entities = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // ToList copies the IDs, so the loop and Undo work on a fixed list that does
                    // not follow later changes to GroupIDs.
                    _groupIdsToRemove = _deletedEmployee.GroupIDs.ToList();
                    foreach (int gr in _groupIdsToRemove)
                    {
                        var grp = Group.GetGroup(gr);
                        // Only groups that actually contain the employee are rewritten. For
                        // example, a group with members 3, 7 and 9, when deleting 7, is set to 3
                        // and 9.
                        if (grp.Employees.Any(em => em.AutoID == _deletedEmployee.AutoID))
                        {
                            List<int> emps = new List<int>(grp.Employees.Select(em => em.AutoID));
                            emps.Remove(_deletedEmployee.AutoID);
                            // The transaction's context is passed, so the membership change is
                            // made on the same context as the rest of the delete.
                            grp.SetEmployees(entities, emps, _app, SharedConst.ACTION_GROUPREMOVEEMPLOYEES);
                        }
                    }

                    var dbemp = _deletedEmployee.GetDBObj(entities);
                    entities.Entry(dbemp).Collection(d => d.SAETZE).Load();
                    // Only rows with a null SOURCEID and SOURCETABLE 5 are kept for Undo; all of
                    // the employee's wage rows are removed below, but rows outside this filter
                    // cannot be restored.
                    _wages = new WageList(dbemp.SAETZE.Where(s => s.SOURCEID == null && s.SOURCETABLE == 5).Select(s => new PackageWage(s)));
                    // Iterates over a copy, so removing rows cannot alter the collection being
                    // enumerated.
                    foreach (SAETZE sa in dbemp.SAETZE.ToList()) 
                    {
                        entities.SAETZE.Remove(sa); 
                    }
                    
                    _deletedEmployee.DeleteInDB(entities);
                    dbContextTransaction.Commit();
                }
            }
            catch (Exception e)
            {
                // Logs the exception and rethrows, so the success log and the cache refreshes
                // below are skipped.
                _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, "Exception changing employee: " + e.ToString(), Constants.DATATYPE_EMPLOYEE, _deletedEmployee.AutoID, String.Empty, String.Empty);
                throw;
            }

            string aft = string.Empty;

            string details = $"Delete Employee: {InterfaceTools.LogThis(_deletedEmployee)}\r\n";

            _app.GetLog().AddLog(SharedConst.ACTION_EMPLOYEEDEL, details, Constants.DATATYPE_EMPLOYEE, _deletedEmployee.AutoID, bef, aft);

            // Both caches are refreshed because the delete changed group membership as well as the
            // employee list.
            Employee.RefreshCache();
            Group.RefreshCache();
        }

        public void Undo() 
        {
            if (!_app.Access.StaffColumns.HasDeleteAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            if(_deletedEmployee != null)
            {
                // Stays -1 until the insert below assigns the restored employee's ID.
                int restoredID = -1;
                string bef = string.Empty;
                string details = $"Undo action: Delete employee: {InterfaceTools.LogThis(_deletedEmployee)}\r\n";
                // Mirrors Execute in reverse: "before" is empty and "after" is the stored employee
                // snapshot.
                string aft = InterfaceTools.LogThis(XTCore.Employees.EmployeeExtensions.GetEmployeeLists(_deletedEmployee), typeof(EmployeeLists));

                // Logged before the restore runs, so this entry exists even if the restore fails.
                _app.GetLog().AddLog(SharedConst.ACTION_EMPLOYEEDEL, details, Constants.DATATYPE_EMPLOYEE, _deletedEmployee.AutoID, bef, aft);
                var entities = XTDatabase.XTDatabase.GetContext();
                try
                {
                    using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        _deletedEmployee.InsertIntoDB(entities);
                        // The ID is read after the insert, so the group and wage steps use the key
                        // the restored row actually received.
                        restoredID = _deletedEmployee.AutoID;
                        //restore groups
                        foreach (int grp in _groupIdsToRemove)
                        {
                            var group = Group.GetGroup(grp);
                            // Groups that already contain the restored ID are skipped, which
                            // avoids adding the same member twice.
                            if (!group.Employees.Any(em => em.AutoID == restoredID))
                            {
                                List<int> emps = new List<int>(group.Employees.Select(em => em.AutoID));
                                emps.Add(restoredID);
                                group.SetEmployees(entities, emps, _app, SharedConst.ACTION_GROUPSETEMPLOYEES);
                            }
                        }
                        //restore wages
                        foreach (WageData wag in _wages)
                        {
                            PackageWage pw = new PackageWage(wag);
                            // The employee ID goes in the third argument and 5 in the fourth,
                            // matching the SOURCETABLE value that Execute used to select these
                            // rows; the customer commands pass their ID in the last argument
                            // instead.
                            pw.InsertIntoDB(entities, -1, restoredID, 5, -1);
                        }
                        entities.SaveChanges();
                        // Commit follows SaveChanges; an exception before it leaves the employee,
                        // groups and wages uncommitted, and they are rolled back on dispose.
                        dbContextTransaction.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception text and rethrows, so the completion entry and cache
                    // refreshes are skipped.
                    _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_EDITEMPLOYEE, "Exception undeleting employee: " + e.ToString(), Constants.DATATYPE_EMPLOYEE, _deletedEmployee.AutoID, String.Empty, String.Empty);
                    throw;
                }

                details = $"Restoried deleted Employee: {DalteRen.InterfaceTools.LogThis(_deletedEmployee)}\r\n";
                // A second entry is written only after a successful commit, with empty before and
                // after snapshots.
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_EMPLOYEEDEL, details, Constants.DATATYPE_EMPLOYEE, _deletedEmployee.AutoID, string.Empty, string.Empty);
                // Both caches are refreshed because the restore changed group membership as well
                // as the employee list.
                Employee.RefreshCache();
                Group.RefreshCache();
            }

        }
        #endregion Other Methods
        #region ICommand Members

        public string Header { get { return Strings.Header_EmployeeDelete; } }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_EMPLOYEEDEL;
        }

        #endregion
    }
}
