using System;
using System.Collections.Generic;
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
                if (DateTime.Now > this._lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                    
                }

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
    }
}
