/*
 * Keeps backend connections per session: a default instance for handle 0 plus a static map of
 * instances keyed by handles that CreateSession hands out. The Server property creates the
 * connector class named by the "BackendConnector" setting once, and the employee, customer and
 * package method sets are each fetched from Server on first read and kept. RefreshConnectors drops
 * the connector and all three method sets so the next access builds them again. GetSessionData
 * reads the setting again and casts Server to the matching connector to return its application or
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using DalteRen;
using XTCoreConnector;
using XTWCFConnector;
using WCFConnector2;


namespace CurrentBackend
{
    public class CurrentServer
    {

        protected object _lock = new object();
        protected IXT _server;
        protected IEmployeeMethods _employeeMethods;
        protected ICustomerMethods _customerMethods;
        protected IPackageMethods _packageMethos;

        protected static CurrentServer _defaultInstance = new CurrentServer();
        protected static Dictionary<int, CurrentServer> _instances = new Dictionary<int, CurrentServer>();

        /// <summary>
        /// Handles start at 420 and only grow, so they never equal 0, which Instance reserves for
        /// the default instance.
        /// </summary>
        protected static int _nextHandle = 420;

        public static int CreateSession()
        {
            // Post-increment: the first call returns 420 and leaves the counter at 421.
            int newClientHandle = _nextHandle++;
            CurrentServer newServer = new CurrentServer();
            _instances.Add(newClientHandle, newServer);
            return newClientHandle;
        }

        public static void DeleteSession(int handle)
        {
            // Removing a handle that is not present does nothing and throws nothing.
            _instances.Remove(handle);            
        }

        public void RefreshConnectors()
        {
            _server = null;
            _customerMethods = null;
            _employeeMethods = null;
            _packageMethos = null;
        }

        public static CurrentServer Instance(int handle = 0)
        {
            if (handle==0)
            {
                return _defaultInstance;
            }
            else
            {
                // A handle that was never created, or was already deleted, throws
                // KeyNotFoundException.
                return _instances[handle];
            }
        }
        public IXT Server
        {
            get
            {
                // The first test skips the lock once a connector exists; the second, inside the
                // lock, keeps two threads that both saw null from each creating a connector.
                if (_server==null)
                {
                    lock(_lock)
                    {
                        if (_server==null)
                        {
                            // If the setting matches none of the three names, _server stays null
                            // and null is returned, so the method-set properties then fail when
                            // they call on it.
                            string backendConnectorName = WcfShared.WcfShared.Setting("BackendConnector");
                            // The comparisons are case-sensitive and ordinal, so "core" selects
                            // nothing.
                            if (backendConnectorName.Equals("Core"))
                            {
                                _server = new CoreClient();
                            }
                            if (backendConnectorName.Equals("WCF"))
                            {
                                _server = new WFCClient();
                            }
                            if (backendConnectorName.Equals("WCFStandard"))
                            {
                                _server = new XTServiceClient();
                            }
                        }
                    }
                }
                return _server;
            }
        }

        public IEmployeeMethods EmployeeMethods
        {
            get
            {
                // Each method set is fetched once from the current connector and kept until
                // RefreshConnectors clears it.
                if (_employeeMethods==null)
                {
                    _employeeMethods = Server.GetEmployeeMethods();
                }
                return _employeeMethods;
            }
        }

        public ICustomerMethods CustomerMethods
        {
            get
            {
                if (_customerMethods == null)
                {
                    _customerMethods = Server.GetCustomerMethods();
                }
                return _customerMethods;
            }
        }

        public IPackageMethods PackageMethods
        {
            get
            {
                if (_packageMethos==null)
                {
                    _packageMethos = Server.GetPackageMethods();
                }
                return _packageMethos;
            }
        }

        /// <summary>
        /// Goes through Server, so the connector is created if this is the first access.
        /// </summary>
        public object GetSessionData()
        {
            // The cast assumes the connector was built from the same setting value; with as, a
            // mismatch yields null and the call on it throws NullReferenceException.
            string backendConnectorName = WcfShared.WcfShared.Setting("BackendConnector");
            if (backendConnectorName.Equals("Core"))
            {
                return (Server as CoreClient).GetApplication();
            }
            if (backendConnectorName.Equals("WCF"))
            {
                return (Server as WFCClient).GetHandle();
            }
            if (backendConnectorName.Equals("WCFStandard"))
            {
                return (Server as XTServiceClient).GetHandle();
            }
            // Reached only when the setting names no known connector.
            return null;
        }
    }
}
