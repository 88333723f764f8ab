/*
 * Forwards employee, access-right, wage, password and group operations to a remote service. Each
 * call passes the handle given at construction as the first argument. Calls go through the
 * _channel property, which shares its keep-alive rule with the other clients: one channel is
 * reused while accesses stay within SharedConst.WcfClientKeepConnectionKeepAlive of each other.
 * Most methods are direct pass-throughs. The two node and session access setters send a copy of
 * the access object instead of the caller's instance, and the wage setter sends an array snapshot
 * of the collection.
 */
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;
using XTWcfServer.Interfaces;
using System.Linq;

namespace XTWCFConnector
{
    public class EmployeeClient : IEmployeeMethods
    {
        protected System.ServiceModel.ChannelFactory<IEmployeeService> _factory;
        protected IEmployeeService _channelInstance;
        /// <summary>
        /// A new channel is created when the last access is older than the keep-alive interval or
        /// was reset to MinValue. Resets come from the field's starting value and from a Faulted
        /// event on the channel or the factory. Every access then stamps the current time, which
        /// extends the window.
        /// </summary>
        protected IEmployeeService _channel
        {
            get
            {
                if (System.DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((System.ServiceModel.ICommunicationObject)_channelInstance).Faulted +=
                        (o, a) => { _lastClientActicity = System.DateTime.MinValue; };
                }

                _lastClientActicity = System.DateTime.Now;
                return _channelInstance;
            }
        }

        protected System.DateTime _lastClientActicity = System.DateTime.MinValue;

        /// <summary>
        /// The session handle that WFCClient passes in when it builds this client; it is sent
        /// unchanged with every call.
        /// </summary>
        protected int _handle;

        /// <summary>
        /// The factory is created from the "XTEmployee/" path before any channel exists. The first
        /// _channel access creates the first channel, because _lastClientActicity starts at
        /// MinValue.
        /// </summary>
        public EmployeeClient(int handle)
        {
            _factory = WcfShared.WcfShared.CreateChannelFactory<IEmployeeService>("XTEmployee/");
            _handle = handle;
            _factory.Faulted +=
                (o, a) => { _lastClientActicity = System.DateTime.MinValue; };
        }

        public ICollection<EmployeeData> GetActiveEmployees()
        {
            return _channel.GetActiveEmployees(_handle);
        }

        /// <summary>
        /// Forwards to the service method of the same spelling, GetAccessColums.
        /// </summary>
        public AccessEntityData GetAccessColums()
        {
            return _channel.GetAccessColums(_handle);
        }

        /// <summary>
        /// Forwards to the service's GetAllEmployees; only the client-side method name differs.
        /// </summary>
        public ICollection<EmployeeData> GetAllEmployess()
        {
            return _channel.GetAllEmployees(_handle);
        }

        public void EditEmployee(EmployeeData employee)
        {
            _channel.EditEmployee(_handle, employee);
        }

        public void DeleteEmployee(int employeeID)
        {
            _channel.DeleteEmployee(_handle, employeeID);
        }

        public int AddEmployee(EmployeeData newEmployee)
        {
            return _channel.AddEmployee(_handle, newEmployee);
        }


        public AccessGlobalData GetEmployeeGlobalAccess(int employeeID)
        {
            return _channel.GetEmployeeGlobalAccess(_handle, employeeID);
        }

        public void SetEmployeeGlobalAccess(int employeeID, AccessGlobalData access)
        {
            _channel.SetEmployeeGlobalAccess(_handle, employeeID, access);
        }

        public AccessEntityData GetEmployeeCustomerAccess(int employeeID)
        {
            return _channel.GetEmployeeCustomerAccess(_handle, employeeID);
        }

        public void SetEmployeeCustomerAccess(int employeeID, AccessEntityData access)
        {
            _channel.SetEmployeeCustomerAccess(_handle, employeeID, access);
        }

        public AccessEntityData GetEmployeeEmployeeAccess(int employeeID)
        {
            return _channel.GetEmployeeEmployeeAccess(_handle, employeeID);
        }

        public void SetEmployeeEmployeeAccess(int employeeID, AccessEntityData access)
        {
            _channel.SetEmployeeEmployeeAccess(_handle, employeeID, access);
        }

        public AccessEntityData GetEmployeePackageAccess(int employeeID)
        {
            return _channel.GetEmployeePackageAccess(_handle, employeeID);
        }

        public void SetEmployeePackageAccess(int employeeID, AccessEntityData access)
        {
            _channel.SetEmployeePackageAccess(_handle, employeeID, access);
        }

        public AccessEntityData GetEmployeeSessionAccess(int employeeID)
        {
            return _channel.GetEmployeeSessionAccess(_handle, employeeID);
        }

        /// <summary>
        /// The service receives a new AccessEntityData filled from the argument by
        /// InterfaceTools.CloneForType, never the caller's object itself. The sent object is
        /// therefore always exactly of type AccessEntityData, whatever runtime type the caller
        /// passed, and the caller's instance is not handed to the channel.
        /// </summary>
        public void SetEmployeeSessionAccess(int employeeID, AccessEntityData access)
        {
            AccessEntityData x = new AccessEntityData();
            InterfaceTools.CloneForType(access, x);
            _channel.SetEmployeeSessionAccess(_handle, employeeID, x);
        }

        public AccessEntityData GetEmployeeNodeAccess(int employeeID, int nodeID)
        {
            return _channel.GetEmployeeNodeAccess(_handle, employeeID, nodeID);
        }

        /// <summary>
        /// Same copy-before-send step as SetEmployeeSessionAccess, with the node id passed
        /// alongside the employee id.
        /// </summary>
        public void SetEmployeeNodeAccess(int employeeID, int nodeID, AccessEntityData access)
        {
            AccessEntityData x = new AccessEntityData();
            InterfaceTools.CloneForType(access, x);
            _channel.SetEmployeeNodeAccess(_handle, employeeID, nodeID, x);
        }

        public ICollection<WageData> GetEmployeeWages(int employeeID)
        {
            return _channel.GetEmployeeWages(_handle, employeeID);
        }

        /// <summary>
        /// ToArray turns the collection into an array snapshot before sending. A null wages
        /// collection throws ArgumentNullException here, before any service call.
        /// </summary>
        public void SetEmployeeWages(int employeeID, ICollection<WageData> wages)
        {
            _channel.SetEmployeeWages(_handle, employeeID, wages.ToArray());
        }

        public AccessEntityData GetEmployeeNodeLocalAccess(int employeeID, int nodeID)
        {
            return _channel.GetEmployeeNodeLocalAccess(_handle, employeeID, nodeID);
        }

        /// <summary>
        /// The password string and the ignoreSecurity flag are passed through as given, without the
        /// encryption that WFCClient applies in its own password calls.
        /// </summary>
        public void SetNewPassword(int employeeID, string newPW, bool ignoreSecurity)
        {
            _channel.SetNewPassword(_handle, employeeID, newPW, ignoreSecurity);
        }

        public ICollection<EmployeeData> GetEmployeeList()
        {
            return _channel.GetEmployeeList(_handle);
        }

        public EmployeeData GetEmployee(int employeeID)
        {
            return _channel.GetEmployee(_handle, employeeID);
        }

        public AccessEntityData GetEmployeeCostAccess(int employeeID)
        {
            return _channel.GetEmployeeCostAccess(_handle, employeeID);
        }

        public void SetEmployeeCostAccess(int employeeID, AccessEntityData access)
        {
            _channel.SetEmployeeCostAccess(_handle, employeeID, access);
        }

        public ICollection<GroupData> GetGroups()
        {
            return _channel.GetGroups(_handle);
        }

        public int CreateGroup(GroupData group)
        {
            return _channel.CreateGroup(_handle, group);
        }

        public void EditGroup(GroupData group)
        {
            _channel.EditGroup(_handle, group);
        }

        public void DeleteGroup(int groupID)
        {
            _channel.DeleteGroup(_handle, groupID);
        }

        /// <summary>
        /// The employee ids are passed to the channel as the given sequence, without copying them
        /// into an array first.
        /// </summary>
        public void SetGroupEmployees(int groupID, IEnumerable<int> employeeIDs)
        {
            _channel.SetGroupEmployees(_handle, groupID, employeeIDs);
        }

        public IEnumerable<EmployeeData> GetGroupEmployees(int groupID)
        {
            return _channel.GetGroupEmployees(_handle, groupID);
        }

        public void RemoveFromNodes(int employeeID, bool withFinished)
        {
            _channel.RemoveFromNodes(_handle, employeeID, withFinished);
        }

        /// <summary>
        /// Variant of EditEmployee that sends the employee's wages in the same call.
        /// </summary>
        public void EditEmployee2(EmployeeData employee, ICollection<WageData> wages)
        {
            _channel.EditEmployee2(_handle, employee, wages);
        }

        /// <summary>
        /// Variant of AddEmployee that also sends wages; it returns the int produced by the
        /// service's AddEmployee2.
        /// </summary>
        public int AddEmployee2(EmployeeData newEmployee, ICollection<WageData> wages)
        {
            return _channel.AddEmployee2(_handle, newEmployee, wages);
        }

        public EmployeeLists GetEmployeeLists(int employeeID)
        {
            return _channel.GetEmployeeLists(_handle, employeeID);
        }
    }
}
