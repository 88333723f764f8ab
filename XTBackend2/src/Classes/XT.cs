/*
 * Serves as the COM-creatable entry object of the backend. Init and InitExt write WCF connection
 * entries into WcfShared.Settings and then initialise server instance 0. Logon stores the user in
 * VMTools.Default and hands session data to BackendModuleManager. Each collection property builds
 * its wrapper on first read and keeps it in a private field, so repeated reads return the same
 * object. Init, Logon and Logoff return the failures they catch as an ErrInfo, where a default
 * ErrInfo with ErrNo 0 means success. Logoff clears only the cached node tree.
 */
using AttachmentsViewModel;
using CommonStrings;
using System;
using System.IO;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using XTBackend2.Interfaces;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTBackend2.Classes
{
    /// <summary>
    /// root class for instanciation
    /// </summary>
    [ComVisible(true), Guid("01297AFC-C68E-4311-8868-F0FFDD97F795"), ClassInterface(ClassInterfaceType.None)]
    public class XT : BaseCOM, IXT
    {
        # region fields
        /// <summary>
        /// returns the number of user fields for nodes. currently not supported
        /// </summary>
        public int NodeFieldCount
        {
            get { return 0; }
        }

        /// <summary>
        /// returns the number of user fields for sessions. currently not supported
        /// </summary>
        public int SessionFieldCount
        {
            get { return 0; }
        }

        private Nodes _projects = null;

        /// <summary>
        /// returns the nodes object for direct access to the projects
        /// </summary>
        public Nodes Nodes
        {
            // On first read, the root tree of instance 0 is refreshed before it is wrapped,
            // because the Nodes constructor copies the root's current children into a NodeList at
            // that moment. The wrapper is then reused until Logoff sets _projects back to null, so
            // project nodes added on the server later appear only after that reset.
            get
            {
                if (_projects == null)
                {
                    // Refresh node tree once to avoid that nodes don't show their childs
                    RootNode.GetInstance(0).ForceRefresh();
                    _projects = new Nodes(RootNode.GetInstance(0));
                }
                return _projects;
            }
        }

        /// <summary>
        /// Hours and Contacts are built with no arguments. The other collections receive a list
        /// from VMTools.Default or VMAttTools.Default at their first read.
        /// </summary>
        private Hours _hours = null;
        /// <summary>
        /// returns the hours object for direct access to the hours
        /// </summary>
        public Hours Hours
        {
            get
            {
                if (_hours == null)
                {
                    _hours = new Hours();
                }
                return _hours;
            }
        }

        private Employees _employees = null;
        /// <summary>
        /// returns the list of employees
        /// </summary>
        public Employees Employees
        {
            get
            {
                // The employee list is taken from VMTools.Default at first read and kept. Logoff
                // does not clear this field, so the same wrapper survives a logoff and a later
                // logon.
                if (_employees == null)
                {
                    _employees = new Employees(VMTools.Default.AllEmployees);
                }
                return _employees;
            }
        }

        private Customers _customers = null;
        /// <summary>
        /// returns the list of customers
        /// </summary>
        public Customers Customers
        {
            get
            {
                if (_customers == null)
                {
                    _customers = new Customers(VMTools.Default.Customers);
                }
                return _customers;
            }
        }

        private AttachmentTypes _attachmentTypes = null;
        public AttachmentTypes AttachmentTypes
        {
            get
            {
                if (_attachmentTypes == null)
                {
                    _attachmentTypes = new AttachmentTypes(VMAttTools.Default.AttachmentTypes);
                }
                return _attachmentTypes;
            }
        }

        private Contacts _contacts = null;
        public Contacts Contacts
        {
            get
            {
                if (_contacts == null)
                {
                    _contacts = new Contacts();
                }
                return _contacts;
            }
        }

        private Groups _groups = null;
        /// <summary>
        /// returns the list of groups
        /// </summary>
        public Groups Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new Groups(VMTools.Default.Groups);
                }
                return _groups;
            }
        }

        private CostCategories _costCategories = null;
        public CostCategories CostCategories
        {
            get
            {
                if (_costCategories == null)
                {
                    _costCategories = new CostCategories(VMTools.Default.CostCategories);
                }
                return _costCategories;
            }

        }

        /// <summary>
        /// Unlike the lazily built properties, this object is created together with the XT
        /// instance.
        /// </summary>
        private TestEnum _testEnum = new TestEnum();
        public TestEnum TestEnum { get { return _testEnum; } }

        #endregion

        /// <summary>
        /// redirects version requests for System.ComponentModel.Annotations to version 4.2.1.0
        /// </summary>
        public void MakeRedirections()
        {
            // Both Init overloads call this before touching the server. The last argument is
            // passed as the public key token of the redirected assembly.
            BackendTools.RedirectAssembly("System.ComponentModel.Annotations", new Version("4.2.1.0"), "b03f5f7f11d50a3a");
        }

        /// <summary>
        /// Inits the xTimepan backend with the given host address.
        /// </summary>
        /// <param name="hostAddress">The host address.</param>
        public ErrInfo Init(string hostAddress)
        {
            MakeRedirections();
            // The two prefix tests are independent: an address starting with http fills
            // HostHttpAddress, one starting with net.tcp fills HostBaseAdress, and any other
            // address leaves both untouched. A null hostAddress throws here, outside the try
            // block, so it reaches the caller as an exception and not as an ErrInfo.
            if (hostAddress.StartsWith("http"))
            {
                WcfShared.WcfShared.Settings["HostHttpAddress"] = hostAddress;
            }
            if (hostAddress.StartsWith("net.tcp"))
            {
                WcfShared.WcfShared.Settings["HostBaseAdress"] = hostAddress;
            }
            WcfShared.WcfShared.Settings["BackendConnector"] = "WCF";
            WcfShared.WcfShared.Settings["EndpointAddressIdentity"] = "welridor.de";
            // Any address that contains localhost, for example one naming localhost as its host,
            // sets DisableWcfSecurity to true. Nothing in this method sets it back for a later
            // non-local address.
            if (hostAddress.IndexOf("localhost") != -1)
            {
                WcfShared.WcfShared.Settings["DisableWcfSecurity"] = "true";
            }

            try
            {
                // Only this server call is guarded. Any exception it throws is turned into an
                // ErrInfo by BackendTools.AssignExceptionToErrInfo.
                CurrentBackend.CurrentServer.Instance(0).Server.Init();
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }

        /// <summary>
        /// login to server
        /// </summary>
        /// <param name="userName">username</param>
        /// <param name="password">password</param>
        public ErrInfo Logon(string userName, string password)
        {
            int userId = 0;

            try
            {
                // Login returns the user id on success, so 0 counts as a valid id. The values -1
                // and -2 are mapped below to the login-failed and archived-user messages.
                userId = CurrentBackend.CurrentServer.Instance(0).Server.Login(userName, password);

                if (userId >= 0)
                {
                    VMTools.Default.UserID = userId;
                    VMTools.Default.UserName = userName;
                    // The module manager is initialised from the folder that holds this assembly.
                    // It is then given the session data of server instance 0, read after the login
                    // has succeeded.
                    BackendModuleManager.Instance.Init(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                    BackendModuleManager.Instance.SetSessionData(CurrentBackend.CurrentServer.Instance(0).GetSessionData());
                }
                else
                {
                    if (userId == -1)
                    {
                        return new ErrInfo(userId, Strings.Error_LoginFailed);
                    }
                    else if (userId == -2)
                    {
                        return new ErrInfo(userId, Strings.Error_UserIsArchived);

                    }
                }

            }
            catch (ApplicationException e)
            {
                // Only ApplicationException is turned into an ErrInfo here; exceptions of other
                // types pass through to the caller.
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }

        /// <summary>
        /// logs the user off the server
        /// </summary>
        /// <returns></returns>
        public ErrInfo Logoff()
        {
            try
            {
                // Logs out the main server, refreshes its connectors, and then logs out the work
                // calendar and LorvoDor.FufCurrentServer. If one of these throws an
                // ApplicationException, the remaining steps and the reset of _projects are
                // skipped.
                CurrentBackend.CurrentServer.Instance(0).Server.Logout();
                CurrentBackend.CurrentServer.Instance(0).RefreshConnectors();
                WorkCalendarViewModel.WorkCalCurrentServer.Instance(0).Logout();
                LorvoDor.FufCurrentServer.Logout();

                // Dropping the cached Nodes makes the next read of Nodes refresh and rebuild the
                // tree; the other cached collections are kept.
                _projects = null;
            }
            catch (ApplicationException e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }

            return new ErrInfo();
        }

        /// <summary>
        /// login to server with endpoint specification
        /// </summary>
        /// <param name="hostAddress">xTimepan application server</param>
        /// <param name="endpointIdentity">endpoint to connect with</param>
        /// <returns>error code</returns>
        public ErrInfo InitExt(string hostAddress, string endpointIdentity)
        {
            WcfShared.WcfShared.Settings["EndpointAddressIdentity"] = endpointIdentity;
            return Init(hostAddress);
        }

        /// <summary>
        /// used by OLE automation clients to get a node object to a given ID
        /// </summary>
        /// <param name="ID">node id to search for</param>
        /// <returns></returns>
        public Node GetNodeForID(int ID)
        {
            Node node = null;
            try
            {
                // Any exception from the lookup or from the Node wrapper is swallowed and null is
                // returned, so callers must check the result.
                node = new Node(UINode.GetUINodeByID(ID, 0));
            }
            catch (Exception)
            {
            }
            return node;
        }

        /// <summary>
        /// inits the xTimepan backend
        /// </summary>
        public ErrInfo Init()
        {
            {
                // Works like Init(string) but leaves WcfShared.Settings unchanged, so it uses
                // whatever connection entries are already set.
                MakeRedirections();
                try
                {
                    CurrentBackend.CurrentServer.Instance(0).Server.Init();
                }
                catch (Exception e)
                {
                    return BackendTools.AssignExceptionToErrInfo(e, 42);
                }
                return new ErrInfo();
            }
        }

        /// <summary>
        /// de-inits
        /// </summary>
        public void DeInit()
        {
        }

        /// <summary>
        /// Always throws; NodeFieldCount and SessionFieldCount report 0 to match.
        /// </summary>
        public FieldDef NodeUserField(int id)
        {
            throw new NotImplementedException();
        }

        public FieldDef SessionUserField(int id)
        {
            throw new NotImplementedException();
        }

        public ErrInfo InitExt(string hostAddress)
        {
            return Init(hostAddress);
        }

        /// <summary>
        /// The node exists only in memory. To store it, pass it to Nodes.AddProject: NodeList.Add
        /// posts it only when its AutoID is -1, and returns that result.
        /// </summary>
        public Node CreateNode(string title)
        {
            return new Node() { Title = title };
        }

        public string VersionString
        {
            // Reads the version of the running assembly and formats it as
            // major.minor.build.revision, for example 1.0.0.0.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

    }
}
