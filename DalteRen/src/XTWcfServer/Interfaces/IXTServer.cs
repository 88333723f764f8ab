using System;
using System.Collections.Generic;
using System.ServiceModel;
using DalteRen.DataContracts;
using XTBaseData.DataContracts;

namespace XTWcfServer.Interfaces
{
    // NOTE: If the interface name #6/9/2014 1:28:29 PM# is changed here, please
    // update the application configuration file as well.
    [ServiceContract]
    public interface IXTServer
    {
        #region Login
        /// <summary>
        /// This method returns a logon list.
        /// XT-ENHANCEMENT #5916/7 7/8/2014 2:32:03 PM#:
        /// </summary>
        [OperationContract]
        ICollection<string> GetLoginList();

        /// <summary>
        /// This method starts a connection between client and server
        /// returns clientHandle which is client identifier.
        /// </summary>
        [OperationContract]
        int StartConnection(string clientVersion);

        /// <summary>
        /// Login with windows user name. SECURITY-ENHANCEMENT #4926/6 8/8/2011 1:19:27 PM#:
        /// </summary>
        [OperationContract]
        int AutoLogin(int handle, string windowsUserName, string domain);

        /// <summary>
        /// This method logs in a specific client with name and password.
        /// Feature-ID: mc000014999
        /// </summary>
        [OperationContract]
        int Login(int handle, string login, string password);

        /// <summary>
        /// This method logs in a specific client with name and password.
        /// Feature-ID: #4926/5 27/6/2011 11:03:22 AM#
        /// </summary>
        [OperationContract]
        int LoginSec(int handle, string login, string passwordEncrypted);

        /// <summary>
        /// This method logs out the specific client.
        /// </summary>
        [OperationContract]
        void Logout(int handle);

        /// <summary>
        /// Returns the employee service object for the given client.
        /// </summary>
        [OperationContract]
        IEmployeeService GetEmployeeService(int handle);

        /// <summary>
        /// Returns the package service object for the given client.
        /// </summary>
        [OperationContract]
        IPackageService GetPackageService(int handle);

        /// <summary>
        /// Returns a list of all sessions, which are started or finished on the
        /// given day. SECURITY-ENHANCEMENT #4926/6 8/8/2011 4:49:22 PM#:
        /// </summary>
        [OperationContract]
        ICollection<SessionData> GetDailySessions(int handle, DateTime day);
        /// <summary>
        /// Returns a list of all sessions, which are started or finished on the
        /// given day. #6/9/2014 3:55:17 PM#
        /// </summary>
        [OperationContract]
        ICollection<SessionData> GetDailySessions2(int handle, DateTime day, int employeeID);

        /// <summary>
        /// This method returns the global employee access configurations.
        /// </summary>
        [OperationContract]
        AccessGlobalData GetGlobalAccess(int handle);
        #endregion

        #region Password
        /// <summary>
        /// Check if the user has a password
        /// </summary>
        /// <param name="login">User name or id</param>
        /// <returns>True if user has a password, else false</returns>
        [OperationContract]
        bool HasPassword(string login);

        /// <summary>
        /// This method sets a password for new user. Encryption will be done
        /// by server! SECURITY-ENHANCEMENT #4926/6 8/8/2011 4:01:44 PM#:
        /// </summary>
        [OperationContract]
        void SetPassword(int handle, string login, string newPw);

        /// <summary>
        /// This method sets a password for new user. The password must
        /// previously be encrypted by client! SECURITY-ENHANCEMENT #4926/5
        /// 27/6/2011 11:03:04 AM#:
        /// </summary>
        [OperationContract]
        void SetPasswordSec(int handle, string login, string newPwEncrypted);

        /// <summary>
        /// Compares the previously encrypted password with the current one.
        /// SECURITY-ENHANCEMENT #4926/6 8/8/2011 2:40:41 PM#:
        /// </summary>
        [OperationContract]
        bool CheckPasswordSec(int handle, string passwordEncrypted);
        #endregion

        #region Settings
        /// <summary>
        /// This method gets the current user settings.
        /// </summary>
        [OperationContract]
        UserSettingsData GetUserSettings(int handle);

        /// <summary>
        /// This method store new user settings.
        /// </summary>
        [OperationContract]
        void SaveUserSettings(int handle, UserSettingsData settings);

        /// <summary>
        /// This method is to get the current global settings.
        /// </summary>
        [OperationContract]
        GlobalSettingsData GetGlobalSettings(int handle);

        /// <summary>
        /// This method saves new global settings.
        /// </summary>
        [OperationContract]
        void SaveGlobalSettings(int handle, GlobalSettingsData settings);
        #endregion Settings

        #region Undo
        /// <summary>
        /// This method gets the header text of last done command.
        /// </summary>
        [OperationContract]
        string GetLastCommandHeader(int handle);

        /// <summary>
        /// This method undo the last done command with a specific action ID.
        /// </summary>
        [OperationContract]
        void UndoLastCommand(int handle, short actionID);
        #endregion

        #region Version information
        /// <summary>
        /// This method returns a string which describes the actual version of the
        /// server.
        /// </summary>
        [OperationContract]
        string GetServerVersion();

        /// <summary>
        /// This method returns the union licenceData object which is correct
        /// to the machine id of server.
        /// </summary>
        [OperationContract]
        LicenceData GetLicence();
        #endregion Version information

        #region Updating
        /// <summary>
        /// This method checks for an existing update package file on the xtime-server
        /// and compares its version with the client version information.
        /// </summary>
        [OperationContract]
        UpdateResult GetUpdateState(string clientVersionText);

        /// <summary>
        /// This method returns the update package file bytes to client.
        /// </summary>
        [OperationContract]
        byte[] GetUpdateFile();

        #endregion Updating

        #region CostCategories
        /// <summary>
        /// Add a new cost category
        /// </summary>
        /// <param name="handle">Client identifier</param>
        /// <param name="category">Cost category</param>
        [OperationContract]
        void AddCostCategory(int handle, DalteRen.DataContracts.CostCategoryData category);

        /// <summary>
        /// Edit a cost category
        /// </summary>
        /// <param name="handle">Client identifier</param>
        /// <param name="category">Cost category</param>
        [OperationContract]
        void EditCostCategory(int handle, DalteRen.DataContracts.CostCategoryData category);

        /// <summary>
        /// Delete a cost category
        /// </summary>
        /// <param name="handle">Client identifier</param>
        /// <param name="category">Cost category</param>
        [OperationContract]
        void DeleteCostCategory(int handle, DalteRen.DataContracts.CostCategoryData category);
        #endregion CostCategories

        /// <summary>
        /// Get log entries using a filter
        /// </summary>
        /// <param name="handle">Client identifier</param>
        /// <param name="filter">Filter</param>
        [OperationContract]
        ICollection<LogData> GetLogEntries(int handle, FilterData filter);
    }
}
