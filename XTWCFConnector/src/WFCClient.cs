/*
 * Main entry point to the remote server. It opens a connection handle, handles login and logout,
 * settings, updates, logs and cost categories. It also hands out the employee, package and
 * customer clients, built on the same handle. CheckHandle creates the handle on first need: Login,
 * AutoLogin and GetEmployeeMethods call it, and it leaves the handle unchanged once it is
 * non-zero. The sub-clients are cached until Logout clears them together with the handle. Calls go
 * through the _channel property, which applies the shared keep-alive rule for reusing or
 * recreating the channel.
 */
using DalteRen;
using DalteRen.DataContracts;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using XTWcfServer.Interfaces;
using XTBaseData.DataContracts;
using DalteRen.Shared;

namespace XTWCFConnector
{
    public class WFCClient : IXT
    {
        protected System.ServiceModel.ChannelFactory<IXTServer> _factory;
        protected IXTServer _channelInstance;
        /// <summary>
        /// Reuses the channel while accesses stay within
        /// SharedConst.WcfClientKeepConnectionKeepAlive of each other. It recreates the channel
        /// after a longer gap, or after a Faulted event has reset the time to MinValue.
        /// </summary>
        protected IXTServer _channel
        {
            get
            {
                if (DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((System.ServiceModel.ICommunicationObject)_channelInstance).Faulted +=
                        (o, a) => { _lastClientActicity = DateTime.MinValue; };
                }
                _lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }
        /// <summary>
        /// Runs only while _handle is 0. It sends the executing assembly's version string, and the
        /// server answers with a handle, or -1 for a version it rejects. After a -1 the field keeps
        /// that value, so later calls skip the request and the &lt;= 0 guards keep refusing
        /// sub-clients.
        /// </summary>
        protected void CheckHandle()
        {
            if (_handle == 0)
            {
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                _handle = _channel.StartConnection(version.ToString());
                if (_handle == -1)
                    throw new ApplicationException(CommonStrings.Strings.Error_ClientVersionMismatch);
            }
        }

        public int GetHandle()
        {
            return _handle;
        }

        protected PackageClient _packageClient;
        protected EmployeeClient _employeeCient;
        protected CustomerClient _customerClient;


        protected DateTime _lastClientActicity = DateTime.MinValue;

        protected int _handle;

        public WFCClient()
        {
            _factory = WcfShared.WcfShared.CreateChannelFactory<IXTServer>("XTService/");
            _factory.Faulted +=
                (o, a) => { _lastClientActicity = DateTime.MinValue; };
        }

        public ICollection<string> GetLoginList()
        {
            return _channel.GetLoginList();
        }

        /// <summary>
        /// The handle is ensured first, then the password is sent through
        /// Encrypter.EncryptStringBase64. The returned int comes straight from LoginSec; _handle is
        /// not changed by it.
        /// </summary>
        public int Login(string login, string password)
        {
            CheckHandle();
            var encPw = Encrypter.EncryptStringBase64(password);
            return _channel.LoginSec(_handle, login, encPw);
        }

        public bool HasPassword(string login)
        {
            return _channel.HasPassword(login);
        }

        /// <summary>
        /// Sends an encrypted password with the current handle. This method does not call
        /// CheckHandle first.
        /// </summary>
        public void SetPassword(string login, string newPw)
        {
            var encPw = Encrypter.EncryptStringBase64(newPw);
            _channel.SetPasswordSec(_handle, login, encPw);
        }

        /// <summary>
        /// The server is told first, then the cached clients and the handle are cleared. The next
        /// Login or GetEmployeeMethods therefore starts a new connection through CheckHandle, and
        /// new sub-clients are built with the new handle.
        /// </summary>
        public void Logout()
        {
            _channel.Logout(_handle);
            _packageClient = null;
            _customerClient = null;
            _employeeCient = null;
            _handle = 0;
        }




        /// <summary>
        /// Unlike the package and customer getters, this one calls CheckHandle first, so it can
        /// open the connection itself. The guard then catches a -1 from the server.
        /// </summary>
        public IEmployeeMethods GetEmployeeMethods()
        {
            CheckHandle();
            if (_handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (_employeeCient == null)
                _employeeCient = new EmployeeClient(_handle);

            return _employeeCient;
        }

        /// <summary>
        /// There is no CheckHandle call here. The guard only checks that a handle greater than zero
        /// already exists, which CheckHandle sets, not that Login succeeded. The client is then
        /// created once and cached.
        /// </summary>
        public IPackageMethods GetPackageMethods()
        {
            if (_handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (_packageClient == null)
                _packageClient = new PackageClient(_handle);

            return _packageClient;
        }


        public ICollection<SessionData> GetDailySessions(DateTime day)
        {
            return _channel.GetDailySessions(_handle, day);
        }

        public ICustomerMethods GetCustomerMethods()
        {
            if (_handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (_customerClient == null)
                _customerClient = new CustomerClient(_handle);

            return _customerClient;
        }


        public AccessGlobalData GetGlobalAccess()
        {
            return _channel.GetGlobalAccess(_handle);
        }




        public UserSettingsData GetUserSettings()
        {
            return _channel.GetUserSettings(_handle);
        }

        public void SaveUserSettings(UserSettingsData settings)
        {
            _channel.SaveUserSettings(_handle, settings);
        }

        /// <summary>
        /// The package client is replaced unconditionally with one built on the current handle,
        /// without the guard used in GetPackageMethods.
        /// </summary>
        public void RenewPackageMethods()
        {
            _packageClient = new PackageClient(_handle);
        }

        public GlobalSettingsData GetGlobalSettings()
        {
            return _channel.GetGlobalSettings(_handle);
        }

        public void SaveGlobalSettings(GlobalSettingsData settings)
        {
            _channel.SaveGlobalSettings(_handle, settings);
        }


        public string GetLastCommandHeader()
        {
            return _channel.GetLastCommandHeader(_handle);
        }

        public void UndoLastCommand(short actionID)
        {
            _channel.UndoLastCommand(_handle, actionID);
        }

        public string GetServerVersion()
        {
            return _channel.GetServerVersion();
        }

        public int AutoLogin(string windowsUserName, string domain)
        {
            CheckHandle();
            return _channel.AutoLogin(_handle, windowsUserName, domain);
        }

        public LicenceData GetLicence()
        {
            return _channel.GetLicence();
        }

        /// <summary>
        /// The overload with an employee id maps to the service's GetDailySessions2.
        /// </summary>
        public ICollection<SessionData> GetDailySessions(DateTime day, int employeeID)
        {
            return _channel.GetDailySessions2(_handle, day, employeeID);
        }

        /// <summary>
        /// Only the updateRequired state makes this throw; any other state returned for the
        /// executing assembly's version passes.
        /// </summary>
        public void Init()
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (_channel.GetUpdateState(version.ToString()).State==UpdateState.updateRequired)
                throw new ApplicationException(CommonStrings.Strings.Error_ClientVersionMismatch);
        }

        public UpdateResult GetUpdateState(string currentVersion)
        {           
            return _channel.GetUpdateState(currentVersion);
        }

        public byte[] GetUpdateFile()
        {
            return _channel.GetUpdateFile();
        }

        /// <summary>
        /// Returns a new UpdateSourceWcf each time, and that object creates its own WFCClient for
        /// the download.
        /// </summary>
        public DalteRen.Setup.IUpdateSource GetUpdateSource()
        {
            return new UpdateSourceWcf();
        }

        public bool CheckPw(string password)
        {
            var encPW = Encrypter.EncryptStringBase64(password);
            return _channel.CheckPasswordSec(_handle, encPW);
        }


        public void AddCostCategory (CostCategoryData category)
        {
            _channel.AddCostCategory(_handle, category);
        }
        
        public void EditCostCategory(CostCategoryData category)
        {
            _channel.EditCostCategory(_handle, category);
        }

        public void DeleteCostCategory(CostCategoryData category)
        {
            _channel.DeleteCostCategory(_handle, category);
        }

        /// <summary>
        /// Reads the endpoint address from the factory, without creating or using a channel.
        /// </summary>
        public string GetServerConnection()
        {
            return _factory.Endpoint.Address.ToString();
        }

        public ICollection<LogData> GetLogEntries(FilterData filter)
        {
            return _channel.GetLogEntries(_handle, filter);
        }

        public void RawDBInit()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds an empty FilterData locally; no server call is made.
        /// </summary>
        public FilterData GetFilterOptions()
        {
            return new FilterData();
        }

    }
}
