/*
 * Holds the backend connection used by the view-model commands. It keeps either one default
 * instance for standalone use (handle 0) or one instance per session handle in a static
 * dictionary. The connector behind Server is created on first access from the BackendConnector
 * setting and receives the session data of CurrentBackend's default instance. AddSession creates
 * and registers an instance and passes session data to it, which triggers that connector creation.
 * Each instance also lazily creates its own hours manager bound to its handle.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using WorkCalendarInterface;
using WorkCalendarViewModel.ViewModel;


namespace WorkCalendarViewModel
{
	public class WorkCalCurrentServer
	{
        protected static WorkCalCurrentServer _defaultInstance = null;
        protected static Dictionary<int, WorkCalCurrentServer> _instances = new Dictionary<int, WorkCalCurrentServer>();

        protected IWorkCalendar _server;
        protected int _contextHandle;

        /// <summary>
        /// Guards only the lazy connector creation in Server.
        /// </summary>
        protected object _lock = new object();

        protected vmHoursManager _hoursManager;

        /// <summary>
        /// Adds a new user session/instance
        /// </summary>
        /// <param name="contextHandle"></param>
        /// <param name="sessionData"></param>
        public static void AddSession(int contextHandle, object sessionData)
        {
            lock (_instances)
            {
                WorkCalCurrentServer server = new WorkCalCurrentServer(contextHandle);
                // Dictionary.Add throws for a handle that is already registered, so a session
                // handle can be added only once until it is removed.
                _instances.Add(contextHandle, server);
                // Reading Server here creates the connector, which gets the default backend
                // session data first and then this session's data.
                server.SetSessionData(sessionData);
            }
        }

        /// <summary>
        /// Removes an user session/instance
        /// </summary>
        /// <param name="contextHandle"></param>
        public static void RemoveSession(int contextHandle)
        {
            lock (_instances)
            {
                _instances.Remove(contextHandle);
            }
        }

        public static WorkCalCurrentServer Instance(int contextHandle = 0)
        {
            // Default for standalone
            if (contextHandle == 0)
            {
                if (_defaultInstance == null)
                {
                    _defaultInstance = new WorkCalCurrentServer();
                }
                return _defaultInstance;
            }
            lock (_instances)
            {
                // An unregistered handle throws KeyNotFoundException from the dictionary indexer.
                return _instances[contextHandle];
            }
        }


        public WorkCalCurrentServer()
        {
            _server = null;
        }

        public WorkCalCurrentServer(int contextHandle)
        {
            _server = null;
            _contextHandle = contextHandle;
        }

        public vmHoursManager HoursManager()
        {
            if (_hoursManager == null)
            {
                _hoursManager = new vmHoursManager(_contextHandle);
            }
            return _hoursManager;
        }

        public void Logout()
        {
            // Clears this instance's connector and the shared default instance, so the next
            // Instance call with handle 0 builds a fresh instance and connector.
            _server = null;
            _defaultInstance = null;
        }

        public IWorkCalendar Server
        {
            get
            {
                if (_server == null)
                {
                    lock (_lock)
                    {
                        if (_server == null)
                        {
                            // Only Core, WCF and WCFStandard select a connector; any other value
                            // leaves _server null, and Server returns null.
                            var ch = WcfShared.WcfShared.Setting("BackendConnector");
                            if (ch.Equals("Core"))
                            {
                                _server = new WorkCalendarCoreConnector.WorkCalendarCoreClient();
                            }
                            if (ch.Equals("WCF"))
                            {
                                _server = new WorkCalendarWcfConnector.WorkCalendarWcfClient();
                            }
                            if (ch.Equals("WCFStandard"))
                            {
                                _server = new WorkCalendarWcfConnector2.WorkCalendarWcfClient();
                            }
                            if (_server != null)
                            {
                                _server.SetSessionData(CurrentBackend.CurrentServer.Instance(0).GetSessionData());
                            }
                        }
                    }
                }
                return _server;
            }
        }

        public void SetSessionData(object sessionData)
        {
            this.Server.SetSessionData(sessionData);
        }
	}
}
