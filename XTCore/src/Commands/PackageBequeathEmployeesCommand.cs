/*
 * Implements an undoable command that copies a package's employee and group assignments down its
 * subtree. Execute loads the package by _packageID, logs the action, and runs
 * ConNode.BequeathEmployees inside a read-committed transaction, passing _dictOriginalValues
 * along. Undo reloads the package by ID rather than caching it, then replays each dictionary entry
 * as package ID to (employee IDs, group IDs), resolving the IDs back to objects. All restores
 * share one context and commit together. Exceptions are logged against the root package and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using XTDatabase;
using System.Data;
using XTModel;
using XTCore.ConClasses;
using CommonStrings;
using DalteRen;

namespace XTCore.Commands
{
    public class PackageBequeathEmployeesCommand : ICommand
    {
        protected XTApplication _app;
        protected int _packageID;
        public static PackageBequeathEmployeesCommand Create(int packageID,XTApplication app)
        {
            return new PackageBequeathEmployeesCommand(packageID,app);
        }

        /// <summary>
        /// Item1 holds employee IDs, resolved in Undo through Employee.GetEmployee, and Item2 holds
        /// group IDs, resolved through Group.GetGroup.
        /// </summary>
        protected Dictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>> _dictOriginalValues = new Dictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>>();

        public PackageBequeathEmployeesCommand(int packageID, XTApplication app)
        {
            _packageID = packageID;
            _app = app;

        }

        public void Execute()
        {
            UserPackage node = _app.GetUserPackage(_packageID);
            _app.GetLog().AddLog(GetActionID(), "Bequeath Employees for node: " + node.Path.ToString(), Constants.DATATYPE_PACKAGE, node.AutoID, "", "");

            var dataCtrl=new ConNode(node);
            // The context is created before the try, so a failure while creating it is not logged
            // by the catch below.
            Entities ctx = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (DbContextTransaction transaction = ctx.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        // Everything between BeginTransaction and Commit rolls back together if
                        // any step throws.
                        dataCtrl.BequeathEmployees(ctx, _dictOriginalValues);
                        ctx.SaveChanges();
                        transaction.Commit();
                    }
            }
            catch (Exception ex)
            {
                // Logs through node.Application, where Undo's entry log uses _app.
                node.Application.GetLog().AddLog(GetActionID(), "Exception beqeathing employees: " + ex.ToString(), Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }
        }

        public void Undo()
        {
            Entities ctx = XTDatabase.XTDatabase.GetContext();
            // Reloaded by ID because Execute keeps no reference to the node.
            UserPackage node = _app.GetUserPackage(_packageID);
            _app.GetLog().AddLog(GetActionID(), "Undo Bequeath Employees for node: " + node.Path.ToString(), Constants.DATATYPE_PACKAGE, node.AutoID, "", "");

            try
            {
                {
                    using (DbContextTransaction transaction = ctx.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {

                        foreach (var dictValue in _dictOriginalValues)
                        {
                            var node1 = _app.GetUserPackage(dictValue.Key); 

                            //in this undo, the pack exists for sure!

                            node1.SetEmployees(dictValue.Value.Item1.Select(empID => XTCore.Employees.Employee.GetEmployee(empID)));
                            // SetEmployees and SetGroups replace the current assignments with the
                            // stored ID lists, so any assignments added by the bequeath are
                            // dropped for this package.
                            node1.SetGroups(dictValue.Value.Item2.Select(groupID => XTCore.Employees.Group.GetGroup(groupID)));
                            // Only stages the package in ctx. Nothing reaches the database until
                            // ctx.SaveChanges and Commit after the loop.
                            node1.SaveChanges(ctx, false, false);

                        }

                        ctx.SaveChanges();
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                node.Application.GetLog().AddLog(GetActionID(), "Exception undoing beqeathing employees: " + ex.ToString(), Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }

        }
        public string Header
        {
            // Uses the editors header string, although the action ID is ACTION_BEQUEATHEMPLOYEES.
            get { return Strings.Header_BequeathEditors; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_BEQUEATHEMPLOYEES;
        }
    }
}
