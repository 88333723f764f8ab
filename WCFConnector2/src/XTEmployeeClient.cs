/*
 * Forwards employee, access-right, wage and group operations to the employee service over WCF,
 * passing the handle given to the constructor as the first argument of each call. The constructor
 * stores the base address and handle, then builds a single ChannelFactory for BaseAddress plus
 * "XTEmployee/", using the binding that the shared base class picks from the address scheme. Each
 * public member goes through _channel. Its getter returns the cached channel, or makes a new one
 * from that factory once the keep-alive interval has lapsed or the channel has faulted, so callers
 * never create channels themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DalteRen;
using DalteRen.DataContracts;
using XTWcfServer.Interfaces;

namespace WCFConnector2
{
    /// <summary>
    /// Employee service client; the handle comes from the owning XTServiceClient and is fixed at
    /// construction.
    /// </summary>
    public class XTEmployeeClient : WcfClientBase, IEmployeeMethods
    {
        /// <summary>
        /// Built once in the constructor and kept for the client's lifetime; every channel this
        /// client uses is created from it.
        /// </summary>
        protected ChannelFactory<IEmployeeService> _factory;
        protected IEmployeeService _channelInstance;

        /// <summary>
        /// Recreates the channel after the keep-alive interval passes with no calls, or after a
        /// fault sets the last activity to MinValue. Every access extends the lifetime.
        /// </summary>
        protected IEmployeeService _channel
        {
            get
            {
                // For example, with a keep-alive interval of 10 minutes, a call 11 minutes after
                // the previous one gets a new channel, while a call after 9 minutes reuses the
                // cached one. MinValue plus the interval lies in the past, so the first call, and
                // the first call after a fault, take this branch.
                if (DateTime.Now > this._lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    // The Faulted handler is attached to each newly created channel, so a fault on
                    // the current channel sends the next access back into this branch.
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                    
                }

                // This runs after any creation too, so the idle interval is measured from the
                // latest call, not from when the channel was made.
                this._lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        /// <summary>
        /// Starting at MinValue means the first access always creates the channel.
        /// </summary>
        protected DateTime _lastClientActicity = DateTime.MinValue;

        public XTEmployeeClient(int handle, string baseAddress)
        {
            // BaseAddress must be assigned before CreateChannelFactory reads it to choose the
            // binding and build the address. The address is built by plain concatenation, so a
            // base without a trailing slash would run straight into "XTEmployee/".
            BaseAddress = baseAddress;
            _handle = handle;
            _factory = this.CreateChannelFactory<IEmployeeService>("XTEmployee/");
        }

        public ICollection<EmployeeData> GetAllEmployess()
        {
            return _channel.GetAllEmployees(_handle);
        }

        public ICollection<EmployeeData> GetEmployeeList()
        {
            return _channel.GetEmployeeList(_handle);
        }

        /// <summary>
        /// The caller's handle goes with every call, and the server decides whether ignoreSecurity
        /// is allowed.
        /// </summary>
        public void SetNewPassword(int employeeID, string newPW, bool ignoreSecurity)
        {
            _channel.SetNewPassword(_handle, employeeID, newPW, ignoreSecurity);
        }

        /// <summary>
        /// Each of these one-line members reads _channel once, so any of them may be the call that
        /// replaces an expired or faulted channel.
        /// </summary>
        public ICollection<EmployeeData> GetActiveEmployees() => _channel.GetActiveEmployees(_handle);
        public AccessEntityData GetAccessColums() => _channel.GetAccessColums(_handle);
        public EmployeeData GetEmployee(int employeeID) => _channel.GetEmployee(_handle, employeeID);
        public EmployeeLists GetEmployeeLists(int employeeID) => _channel.GetEmployeeLists(_handle, employeeID);
        public int AddEmployee(EmployeeData newEmployee) => _channel.AddEmployee(_handle, newEmployee);
        public int AddEmployee2(EmployeeData newEmployee, ICollection<WageData> wages) => _channel.AddEmployee2(_handle, newEmployee, wages);
        public void EditEmployee(EmployeeData employee) => _channel.EditEmployee(_handle, employee);
        public void EditEmployee2(EmployeeData employee, ICollection<WageData> wages) => _channel.EditEmployee2(_handle, employee, wages);
        public void DeleteEmployee(int employeeID) => _channel.DeleteEmployee(_handle, employeeID);
        public void RemoveFromNodes(int employeeID, bool withFinished) => _channel.RemoveFromNodes(_handle, employeeID, withFinished);
        public AccessGlobalData GetEmployeeGlobalAccess(int employeeID) => _channel.GetEmployeeGlobalAccess(_handle, employeeID);
        public void SetEmployeeGlobalAccess(int employeeID, AccessGlobalData access) => _channel.SetEmployeeGlobalAccess(_handle, employeeID, access);
        public AccessEntityData GetEmployeeCustomerAccess(int employeeID) => _channel.GetEmployeeCustomerAccess(_handle, employeeID);
        public void SetEmployeeCustomerAccess(int employeeID, AccessEntityData access) => _channel.SetEmployeeCustomerAccess(_handle, employeeID, access);
        public AccessEntityData GetEmployeeEmployeeAccess(int employeeID) => _channel.GetEmployeeEmployeeAccess(_handle, employeeID);
        public void SetEmployeeEmployeeAccess(int employeeID, AccessEntityData access) => _channel.SetEmployeeEmployeeAccess(_handle, employeeID, access);
        public AccessEntityData GetEmployeePackageAccess(int employeeID) => _channel.GetEmployeePackageAccess(_handle, employeeID);
        public void SetEmployeePackageAccess(int employeeID, AccessEntityData access) => _channel.SetEmployeePackageAccess(_handle, employeeID, access);
        public AccessEntityData GetEmployeeSessionAccess(int employeeID) => _channel.GetEmployeeSessionAccess(_handle, employeeID);
        /// <summary>
        /// Unlike the other Set...Access methods, this sends a new AccessEntityData that
        /// InterfaceTools.CloneForType fills from the caller's argument, not the argument itself;
        /// SetEmployeeNodeAccess below does the same.
        /// </summary>
        public void SetEmployeeSessionAccess(int employeeID, AccessEntityData access) { var x = new AccessEntityData(); InterfaceTools.CloneForType(access, x); _channel.SetEmployeeSessionAccess(_handle, employeeID, x); }
        public AccessEntityData GetEmployeeCostAccess(int employeeID) => _channel.GetEmployeeCostAccess(_handle, employeeID);
        public void SetEmployeeCostAccess(int employeeID, AccessEntityData access) => _channel.SetEmployeeCostAccess(_handle, employeeID, access);
        public AccessEntityData GetEmployeeNodeAccess(int employeeID, int nodeID) => _channel.GetEmployeeNodeAccess(_handle, employeeID, nodeID);
        public AccessEntityData GetEmployeeNodeLocalAccess(int employeeID, int nodeID) => _channel.GetEmployeeNodeLocalAccess(_handle, employeeID, nodeID);
        public void SetEmployeeNodeAccess(int employeeID, int nodeID, AccessEntityData access) { var x = new AccessEntityData(); InterfaceTools.CloneForType(access, x); _channel.SetEmployeeNodeAccess(_handle, employeeID, nodeID, x); }
        public ICollection<WageData> GetEmployeeWages(int employeeID) => _channel.GetEmployeeWages(_handle, employeeID);
        /// <summary>
        /// The collection is copied to an array before the call, so a null wages argument throws in
        /// ToArray and nothing is sent.
        /// </summary>
        public void SetEmployeeWages(int employeeID, ICollection<WageData> wages) => _channel.SetEmployeeWages(_handle, employeeID, wages.ToArray());
        public ICollection<GroupData> GetGroups() => _channel.GetGroups(_handle);
        public int CreateGroup(GroupData group) => _channel.CreateGroup(_handle, group);
        public void EditGroup(GroupData group) => _channel.EditGroup(_handle, group);
        public void DeleteGroup(int groupID) => _channel.DeleteGroup(_handle, groupID);
        public void SetGroupEmployees(int groupID, IEnumerable<int> employeeIDs) => _channel.SetGroupEmployees(_handle, groupID, employeeIDs);
        public IEnumerable<EmployeeData> GetGroupEmployees(int groupID) => _channel.GetGroupEmployees(_handle, groupID);
    }
}
