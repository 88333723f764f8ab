/*
 * Main client for the XT service: it opens a channel factory to the XTService/ endpoint at the
 * HostHttpAddress setting and forwards IXT calls, most of them tagged with a session handle.
 * CheckHandle obtains the handle lazily on the first Login or AutoLogin. The customer, employee
 * and package sub-clients can be requested only once that handle is positive. Each sub-client is
 * created once and reuses the handle and base address. Channels are recreated after inactivity or
 * faults, in the same way as in the customer client.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using DalteRen.Setup;
using XTWcfServer.Interfaces;

namespace WCFConnector2
{
    public class XTServiceClient : WcfClientBase, IXT
    {
        protected ChannelFactory<IXTServer> _factory;
        protected IXTServer _channelInstance;
        /// <summary>
        /// Sub-clients are created on first request and then cached, so each keeps the handle that
        /// was current when it was created.
        /// </summary>
        private XTEmployeeClient _employeeClient = null;
        private XTPackageClient _packageClient;
        private XTCustomerClient _customerClient = null;

        protected IXTServer _channel
        {
            get
            {
                // A call after more than WcfClientKeepConnectionKeepAlive of silence, or after a
                // fault, gets a fresh channel.
                if (DateTime.Now > this._lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                }

                this._lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        protected DateTime _lastClientActicity = DateTime.MinValue;

        public XTServiceClient()
        {
            
            // Despite the setting's name, the address may use https, http or net.tcp; without it
            // no binding or address could be built.
            if (String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HostHttpAddress"]))
            {
                throw new ApplicationException("No Http(s) Address");
            }
            BaseAddress = System.Configuration.ConfigurationManager.AppSettings["HostHttpAddress"];
            _factory = this.CreateChannelFactory<IXTServer>("XTService/");
            // A faulted factory also forces a new channel on the next call.
            _factory.Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
        }

        protected void CheckHandle()
        {
            // A handle of 0 means no connection yet, and the server returns -1 from
            // StartConnection when it rejects the client's assembly version. After a -1, _handle
            // stays -1, so a later call does not call StartConnection again.
            if (_handle == 0)
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                _handle = _channel.StartConnection(version.ToString());
                if (_handle == -1)
                    throw new ApplicationException(CommonStrings.Strings.Error_ClientVersionMismatch);
            }
        }

        public int GetHandle()
        {
            return _handle;
        }

        public bool CheckPw(string password)
        {
            // The password is encrypted to a Base64 string on the client before it is sent to
            // CheckPasswordSec.
            var pw = DalteRen.Shared.Encrypter.EncryptStringBase64(password);
            return _channel.CheckPasswordSec(_handle, pw);
        }

        public ICustomerMethods GetCustomerMethods()
        {
            // Only a positive handle, as set by a successful StartConnection, is accepted; 0 and
            // -1 are refused.
            if (_handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (this._customerClient == null)
                this._customerClient = new XTCustomerClient(this._handle, this.BaseAddress);
            return (ICustomerMethods)this._customerClient;
        }

        public ICollection<SessionData> GetDailySessions(DateTime day)
        {
            return _channel.GetDailySessions(_handle, day);
        }

        public IEmployeeMethods GetEmployeeMethods()
        {
            if (this._handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (this._employeeClient == null)
                this._employeeClient = new XTEmployeeClient(this._handle, this.BaseAddress);
            return (IEmployeeMethods)this._employeeClient;
        }

        public IPackageMethods GetPackageMethods()
        {
            if (this._handle <= 0)
                throw new InvalidOperationException(CommonStrings.Strings.Error_LoginRequired);
            if (this._packageClient == null)
                this._packageClient = new XTPackageClient(this._handle, this.BaseAddress);
            return (IPackageMethods)this._packageClient;
        }

        public UserSettingsData GetUserSettings()
        {
            return _channel.GetUserSettings(_handle);
        }

        /// <summary>
        /// This only checks whether the server demands an update for this assembly version; it does
        /// not start a connection or set the handle.
        /// </summary>
        public void Init()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            if (_channel.GetUpdateState(version.ToString()).State == UpdateState.updateRequired)
                throw new ApplicationException(CommonStrings.Strings.Error_ClientVersionMismatch);
        }

        public int Login(string login, string password)
        {
            // Makes sure a handle exists before logging in with it.
            CheckHandle();
            return _channel.Login(_handle, login, password);
        }

        public void Logout()
        {
            _channel.Logout(_handle);
        }

        public void SaveUserSettings(UserSettingsData settings)
        {
            _channel.SaveUserSettings(_handle, settings);
        }

        public void SetPassword(string login, string newPw)
        {
            _channel.SetPassword(_handle, login, newPw);
        }

        /// <summary>
        /// Reports the full endpoint address, including the XTService/ suffix.
        /// </summary>
        public string GetServerConnection()
        {
            return _factory.Endpoint.Address.ToString();
        }

        public int AutoLogin(string windowsUserName, string domain) { CheckHandle(); return _channel.AutoLogin(_handle, windowsUserName, domain); }
        public ICollection<string> GetLoginList() => _channel.GetLoginList();
        public bool HasPassword(string login) => _channel.HasPassword(login);
        /// <summary>
        /// Replaces the cached package client with a new one bound to the current handle, skipping
        /// the positive-handle check of GetPackageMethods.
        /// </summary>
        public void RenewPackageMethods() => _packageClient = new XTPackageClient(_handle, BaseAddress);
        public ICollection<SessionData> GetDailySessions(DateTime day, int employeeID) => _channel.GetDailySessions2(_handle, day, employeeID);
        public AccessGlobalData GetGlobalAccess() => _channel.GetGlobalAccess(_handle);
        public GlobalSettingsData GetGlobalSettings() => _channel.GetGlobalSettings(_handle);
        public void SaveGlobalSettings(GlobalSettingsData settings) => _channel.SaveGlobalSettings(_handle, settings);
        public string GetLastCommandHeader() => _channel.GetLastCommandHeader(_handle);
        public void UndoLastCommand(short actionID) => _channel.UndoLastCommand(_handle, actionID);
        public string GetServerVersion() => _channel.GetServerVersion();
        public LicenceData GetLicence() => _channel.GetLicence();
        public UpdateResult GetUpdateState(string currentVersion) => _channel.GetUpdateState(currentVersion);
        /// <summary>
        /// A new update source is created on every call.
        /// </summary>
        public IUpdateSource GetUpdateSource() => new XTWCFConnector.UpdateSourceWcf();
        public void AddCostCategory(CostCategoryData category) => _channel.AddCostCategory(_handle, category);
        public void EditCostCategory(CostCategoryData category) => _channel.EditCostCategory(_handle, category);
        public void DeleteCostCategory(CostCategoryData category) => _channel.DeleteCostCategory(_handle, category);
        /// <summary>
        /// Raw database initialisation is not available through this client.
        /// </summary>
        public void RawDBInit() => throw new NotSupportedException();
        public ICollection<XTBaseData.DataContracts.LogData> GetLogEntries(XTBaseData.DataContracts.FilterData filter) => _channel.GetLogEntries(_handle, filter);
        /// <summary>
        /// Returns an empty default filter built locally, with no server call.
        /// </summary>
        public XTBaseData.DataContracts.FilterData GetFilterOptions() => new XTBaseData.DataContracts.FilterData();
    }
}
