/*
 * EmployeeClient serves IEmployeeMethods by forwarding each request to the XTApplication held in
 * _app. Reads look up employees, groups and access column sets through ConEmployee, Employee or
 * the application, and pass the results through Clone() or GetDataContract() before returning
 * them. Writes wrap the change in a command object and run it with _app.StoreAndExecute, either
 * directly or through XTCallHelper.ExecuteCommand. The earlier methods log with Trace and rethrow
 * any exception, while the later ones hand the call to CallHelper or XTCallHelper and do no
 * logging of their own. _app is the only state, and it is set once by the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using XTCore;
using XTCore.Access;
using XTCore.Commands;
using XTCore.ConClasses;
using XTCore.Employees;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace XTCoreConnector
{
    internal class EmployeeClient : IEmployeeMethods
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. Several lookups, such as
        /// Employee.GetEmployee, are static calls that do not use it.
        /// </summary>
        XTApplication _app;

        public EmployeeClient(XTApplication app)
        {
            _app = app;
        }


        /// <summary>
        /// Differs from GetAllEmployess only in the third argument passed to
        /// ConEmployee.GetEmployees (false here, true there).
        /// </summary>
        public ICollection<EmployeeData> GetActiveEmployees()
        {
            var retList = new List<EmployeeData>();
            Trace.TraceInformation(" Get active Employees");
            try
            {
                // The cast and Clone run lazily and are forced by ToList inside the try, so a
                // failure in them is logged by the same handler. The initial empty list is
                // replaced here, and because the catch rethrows, a caller never receives that
                // empty list.
                retList = ConEmployee.GetEmployees(_app, true, false).Select(emp => ((EmployeeData)emp).Clone()).ToList();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // A bare throw rethrows the same exception with its original stack trace, after
                // TraceError has logged the full text. Every logged method below follows this
                // log-then-rethrow pattern.
                throw;
            }
            Trace.TraceInformation($" Returning {retList.Count} Employees ");
            return retList;
        }

        public ICollection<EmployeeData> GetAllEmployess()
        {
            var retList = new List<EmployeeData>();
            Trace.TraceInformation(" Get all Employees");
            try
            {
                retList = ConEmployee.GetEmployees(_app, true, true).Select(emp => ((EmployeeData)emp).Clone()).ToList();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Returning {retList.Count} Employees ");
            return retList;
        }

        /// <summary>
        /// Reads the application-wide StaffColumns. GetEmployeeEmployeeAccess, by contrast, reads
        /// StaffColumns from one employee's access object.
        /// </summary>
        public AccessEntityData GetAccessColums()
        {
            Trace.TraceInformation("Get Employee Columns");
            AccessEntityData columns = new AccessEntityData();
            try
            {
                columns = _app.Access.StaffColumns.GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Employee Columns delivered");
            return columns;
        }



        public void EditEmployee(EmployeeData employee)
        {
            // employee.AutoID is read before the try, so a null employee throws here without
            // reaching TraceError.
            Trace.TraceInformation($" Edit Employee {employee.AutoID}");
            try
            {
                // No wage list is passed, so this overload edits only the employee fields;
                // EditEmployee2 is the path that passes wages.
                _app.StoreAndExecute(new EmployeeEditCommand(_app, employee, null));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Edit Employee Done");
        }

        public void DeleteEmployee(int employeeID)
        {
            Trace.TraceInformation($" Delete Employee: {employeeID}");
            try
            {
                // The command is built inside the try, so a failure in its constructor is logged
                // as well.
                EmloyeeDeleteCommand command = new EmloyeeDeleteCommand(_app, employeeID);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Delete Employee Done");

        }

        /// <summary>
        /// Passes an empty wage list rather than null. The edit path above passes null.
        /// </summary>
        public int AddEmployee(EmployeeData newEmployee)
        {
            Trace.TraceInformation($" Add Employee");
            try
            {
                EmployeeAddCommand command = new EmployeeAddCommand(_app, newEmployee, Enumerable.Empty<WageData>().ToList());
                _app.StoreAndExecute(command);
                Trace.TraceInformation($"Add Employee Done");
                // NewID is read from the same command object, and only after StoreAndExecute has
                // run it. The return sits inside the try, so "Add Employee Done" is logged only on
                // success.
                return command.NewID;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            
        }

        public AccessGlobalData GetEmployeeGlobalAccess(int employeeID)
        {
            Trace.TraceInformation($" Get Employee Global Access :{employeeID}");
            AccessGlobalData globalAccess = new AccessGlobalData();
            try
            {
                // If Employee.GetEmployee returns null (GetEmployeeWages checks for that case),
                // the chain fails at GetEmployeeAccess(), and the exception is logged and
                // rethrown.
                globalAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess().GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Returning Employee Global Acess");
            return globalAccess;

        }

        public void SetEmployeeGlobalAccess(int employeeID, AccessGlobalData access)
        {
            Trace.TraceInformation($" Changing Global Access");
            try
            {
                var command = new AccessGlobalChangeCommand(_app, employeeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Global Access changed");
        }

        public AccessEntityData GetEmployeeCustomerAccess(int employeeID)
        {
            Trace.TraceInformation($" Get Employee Customer Access :{employeeID}");
            AccessEntityData customerAccess = new AccessEntityData();
            try
            {
                // The same employee access object also carries StaffColumns, PackageColumns,
                // SessionColumns and CostColumns. The getters below differ only in which set they
                // return.
                customerAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess().CustomerColumns.GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Returning Employee Customer Acess");
            return customerAccess;
        }

        public void SetEmployeeCustomerAccess(int employeeID, AccessEntityData access)
        {
            Trace.TraceInformation($"Changing Customer Access");
            try
            {
                // The DataType value selects which column set the shared AccessEntityChangeCommand
                // changes. The Customer, Employee, Package, Session and Cost setters differ only
                // in this argument.
                var command = new AccessEntityChangeCommand(_app, DataType.Customer, employeeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Customer Access changed");
        }

        public AccessEntityData GetEmployeeEmployeeAccess(int employeeID)
        {
            Trace.TraceInformation($"Get Employee Staff Access :{employeeID}");
            AccessEntityData staffAccess = new AccessEntityData();
            try
            {
                // This getter reads StaffColumns, and its setter below pairs with it by passing
                // DataType.Employee.
                staffAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess().StaffColumns.GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Returning Employee Staff Acess");
            return staffAccess;
        }

        public void SetEmployeeEmployeeAccess(int employeeID, AccessEntityData access)
        {
            Trace.TraceInformation($"Changing Employee Staff Access");
            try
            {
                var command = new AccessEntityChangeCommand(_app, DataType.Employee, employeeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($" Staff Access changed");
        }

        public AccessEntityData GetEmployeePackageAccess(int employeeID)
        {
            Trace.TraceInformation($"Get Employee Package Access :{employeeID}");
            AccessEntityData staffAccess = new AccessEntityData();
            try
            {
                staffAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess().PackageColumns.GetDataContract();

            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Returning Employee Package Acess");
            return staffAccess;
        }

        public void SetEmployeePackageAccess(int employeeID, AccessEntityData access)
        {
            Trace.TraceInformation($"Changing Employee Package Access");
            try
            {
                var command = new AccessEntityChangeCommand(_app, DataType.Package, employeeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Package Access changed");
        }
        public AccessEntityData GetEmployeeSessionAccess(int employeeID)
        {
            Trace.TraceInformation($"Get Employee Session Access :{employeeID}");
            AccessEntityData sessionAccess = new AccessEntityData();
            try
            {
                sessionAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess().SessionColumns.GetDataContract();

            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Returning Employee Session Acess");
            return sessionAccess;
        }
        public void SetEmployeeSessionAccess(int employeeID, AccessEntityData access)
        {
            Trace.TraceInformation($"Changing Employee Session Access");
            try
            {
                var command = new AccessEntityChangeCommand(_app, DataType.Session, employeeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Session Access changed");
        }

        public AccessEntityData GetEmployeeNodeAccess(int employeeID, int nodeID)
        {
            Trace.TraceInformation($"Get Employee Node Access. EmployeeID:{employeeID} NodeID: {nodeID}");
            AccessEntityData nodeAccess = new AccessEntityData();
            try
            {
                // The employee's access is fetched first because the node's descriptor is built
                // from it in the next step.
                var employeeAccess = Employee.GetEmployee(employeeID).GetEmployeeAccess();
                // The node is resolved as a user package through the application (second argument
                // null), then cast to Package. GetAccDescriptor combines that package with the
                // employee access to give the per-node column rights.
                nodeAccess = ((Package)_app.GetUserPackage(nodeID, null)).GetAccDescriptor(employeeAccess).GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Returning Employee Node Acess");
            return nodeAccess;
        }



        public void SetEmployeeNodeAccess(int employeeID, int nodeID, AccessEntityData access)
        {
            Trace.TraceInformation($"Changing Employee Node Access");
            try
            {
                // Uses AccessNodeChangeCommand rather than AccessEntityChangeCommand because the
                // change is scoped to a node as well as an employee.
                var command = new AccessNodeChangeCommand(_app, employeeID, nodeID, access);
                _app.StoreAndExecute(command);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Node Access changed");
        }

        public ICollection<WageData> GetEmployeeWages(int employeeID)
        {
            Trace.TraceInformation($"Get Employee Wages. EmployeeID:{employeeID}");

            ICollection<WageData> wages = new List<WageData>();
            try
            {
                var emp = Employee.GetEmployee(employeeID);
                // An unknown employee yields an empty collection instead of an exception.
                if(emp == null)
                {
                    // Returning from inside the try skips the final "Returning ... Wages" trace
                    // line.
                    return wages;
                }
                foreach(var wage in emp.GetWages())
                {
                    // Each wage is added through Clone() rather than as the object GetWages()
                    // yielded.
                    wages.Add(wage.Clone());
                }

            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation($"Returning {wages.Count} Employee Wages");
            return wages;
        }

        public void SetEmployeeWages(int employeeID, ICollection<WageData> wages)
        {
            // Throws for any arguments. Wages can be written through EditEmployee2 or
            // AddEmployee2.
            throw new NotSupportedException();
        }

        public AccessEntityData GetEmployeeNodeLocalAccess(int employeeID, int nodeID)
        {
            // Unlike GetEmployeeNodeAccess, this delegates to AccessControl.GetEmployeeNodeAccess
            // through CallHelper and writes no Trace entries here.
            return CallHelper.CallFunction(AccessControl.GetEmployeeNodeAccess, employeeID, nodeID, _app);
        }



        public void SetNewPassword(int employeeID, string newPW, bool ignoreSecurity)
        {
            // In the other ExecuteCommand calls, _app appears twice in a row. Here the second _app
            // follows newPW. The arguments after the first _app line up with the command's own
            // parameters, as the EmployeeEditCommand and EmployeeAddCommand calls in this class
            // show.
            XTCallHelper.ExecuteCommand(EmployeeSetPasswordCommand.Create, _app, employeeID, newPW, _app,ignoreSecurity);
        }

        public ICollection<EmployeeData> GetEmployeeList()
        {
            // No Clone is applied here, unlike GetActiveEmployees and GetAllEmployess.
            return CallHelper.CallFunction(Employee.GetEmployeeList);
        }

        public EmployeeData GetEmployee(int employeeID)
        {
            // There is no null check, no try and no Trace logging, unlike GetEmployeeWages.
            return ((EmployeeData)Employee.GetEmployee(employeeID)).Clone();
        }

        public AccessEntityData GetEmployeeCostAccess(int employeeID)
        {
            // Employee.GetEmployee(employeeID) runs before CallFunction is entered, because the
            // method group needs its target object. Only GetEmployeeAccess goes through
            // CallFunction, and CostColumns.GetDataContract() runs on its result afterwards.
            return CallHelper.CallFunction(Employee.GetEmployee(employeeID).GetEmployeeAccess).CostColumns.GetDataContract();
        }

        public void SetEmployeeCostAccess(int employeeID, AccessEntityData access)
        {
            // Same command as the other entity setters, with DataType.Cost as the selector.
            XTCallHelper.ExecuteCommand(AccessEntityChangeCommand.Create, _app, _app, DataType.Cost, employeeID, access);
        }

        public ICollection<GroupData> GetGroups()
        {
            // The groups are materialised first, then each is cast to GroupData and cloned, so the
            // caller gets a separate list.
            var groups = CallHelper.CallFunction(ConEmployee.GetGroups, _app).ToList();
            return groups.Select(group => ((GroupData)group).Clone()).ToList();

        }

        public int CreateGroup(GroupData group)
        {
            // CreatedAutoID is read from the command that ExecuteCommand returns, after it has
            // run.
            return XTCallHelper.ExecuteCommand(GroupCreateCommand.Create, _app, _app, group).CreatedAutoID;
        }

        public void EditGroup(GroupData group)
        {
            XTCallHelper.ExecuteCommand(GroupEditCommand.Create, _app, _app, group);
        }

        public void DeleteGroup(int groupID)
        {
            XTCallHelper.ExecuteCommand(GroupDeleteCommand.Create,_app,_app,groupID);
        }

        public void SetGroupEmployees(int groupID, IEnumerable<int> employeeIDs)
        {
            XTCallHelper.ExecuteCommand(GroupSetEmployeesCommand.Create,_app,_app,groupID, employeeIDs);
        }
        public IEnumerable<EmployeeData> GetGroupEmployees(int groupID)
        {
            // The null-conditional means an unknown group returns null rather than an empty
            // sequence. The employees are returned without Clone.
            return ConEmployee.GetGroup(_app, groupID)?.GetEmployees();
        }

        public void RemoveFromNodes(int employeeID, bool withFinished)
        {
            // withFinished is forwarded unchanged to the command.
            XTCallHelper.ExecuteCommand(EmployeeRemoveFromNodesCommand.Create,_app,_app,employeeID, withFinished);
        }

        public void EditEmployee2(EmployeeData employee, ICollection<WageData> wages)
        {
            // Same command as EditEmployee, but it carries the wage collection instead of null.
            XTCallHelper.ExecuteCommand(EmployeeEditCommand.Create, _app,_app,employee,wages);
        }

        public int AddEmployee2(EmployeeData newEmployee, ICollection<WageData> wages)
        {
            // NewID comes from the executed command, just as in AddEmployee, but this overload
            // passes the caller's wages instead of an empty list.
            return XTCallHelper.ExecuteCommand(EmployeeAddCommand.Create,_app,_app,newEmployee,wages).NewID;
        }

        public EmployeeLists GetEmployeeLists(int employeeID)
        {
            // The id is passed as a long. GetEmployeeLists is then called on the returned employee
            // outside CallFunction.
            return CallHelper.CallFunction(Employee.GetEmployee,(long)employeeID).GetEmployeeLists();
        }
    }
}
