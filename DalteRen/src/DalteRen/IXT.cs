using System;
using System.Collections.Generic;
using DalteRen.DataContracts;
using DalteRen.Setup;

namespace DalteRen
{
    /// <summary>
    /// some miscellaneous XT Functions
    /// </summary>
	public interface IXT
	{
		/// <summary>
		/// aquires all necessary server functionalies if not done yet
		/// </summary>
        void Init();


        /// <summary>
        /// executes the autologin function
        /// </summary>
        /// <param name="windowsUserName">
        /// the name of the windows user
        /// </param>
        /// <returns>
        /// the id of the employee that has logged in
        /// </returns>
        int AutoLogin(string windowsUserName, string domain);

        /// <summary>
        /// returns logins for login dropdown without restrictions
        /// </summary>
        /// <returns></returns>
        ICollection<string> GetLoginList();

        /// <summary>
        /// does the login
        /// </summary>
        /// <param name="login">
        /// the login to log in with
        /// </param>
        /// <param name="password">
        /// the password
        /// </param>
        /// <returns>
        /// new session handle
        /// </returns>
        int Login(string login, string password);

        /// <summary>
        /// checks if the given password matches with the global password
        /// </summary>
        /// <param name="password"></param>
        bool CheckPw(string password);

        /// <summary>
        /// disposes the current session
        /// </summary>
        void Logout();

        /// <summary>
        /// returns the method group for manipulating employee data
        /// </summary>
        /// <returns></returns>
        IEmployeeMethods GetEmployeeMethods();

        /// <summary>
        /// returns the method group for manipulating node data
        /// </summary>
        /// <returns></returns>
        IPackageMethods GetPackageMethods();

        /// <summary>
        /// regenerates the node package for updated permissions
        /// </summary>
        void RenewPackageMethods();

        /// <summary>
        /// returns the method group for manipulating customer data
        /// </summary>
        /// <returns></returns>
        ICustomerMethods GetCustomerMethods();

        /// <summary>
        /// returns a list of all packages worked on given date
        /// </summary>
        /// <returns></returns>
        ICollection<SessionData> GetDailySessions(DateTime day);

        /// <summary>
        /// returns a list of all packages worked on given date for given employee
        /// </summary>
        /// <returns></returns>
        ICollection<SessionData> GetDailySessions(DateTime day, int employeeID);

        /// <summary>
        /// returns the access permissions of the current users for the global context
        /// </summary>
        /// <returns></returns>
        AccessGlobalData GetGlobalAccess();

        /// <summary>
        /// checks if the login has a password
        /// </summary>
        /// <param name="login"></param>
        /// <returns></returns>
        bool HasPassword(string login);

        /// <summary>
        /// sets a new password for the login
        /// </summary>
        /// <param name="login"></param>
        /// <param name="newPw"></param>
        void SetPassword(string login, string newPw);

        /// <summary>
        /// gets the client setting for current user
        /// </summary>
        /// <returns></returns>
        UserSettingsData GetUserSettings();

        /// <summary>
        /// saves the client setting for the current user
        /// </summary>
        /// <param name="settings"></param>
        void SaveUserSettings(UserSettingsData settings);

        /// <summary>
        /// gets the global settings
        /// </summary>
        /// <returns></returns>
        GlobalSettingsData GetGlobalSettings();

        /// <summary>
        /// saves the global settings
        /// </summary>
        /// <param name="settings"></param>
        void SaveGlobalSettings(GlobalSettingsData settings);

        /// <summary>
        /// returns the last undo command's name or null if not undoable
        /// </summary>
        /// <returns></returns>
        string GetLastCommandHeader();

        /// <summary>
        /// tries to undo the last action
        /// </summary>
        void UndoLastCommand(short actionID);

        /// <summary>
        /// retrieves the version of the server software
        /// </summary>
        /// <returns></returns>
        string GetServerVersion();

        /// <summary>
        /// Takes no login or handle argument.
        /// </summary>
        LicenceData GetLicence();

        /// <summary>
        /// checks if there is a new version
        /// </summary>
        /// <param name="currentVersion"></param>
        /// <returns></returns>
        UpdateResult GetUpdateState(string currentVersion);

		/// <summary>
		/// Returns the source through which an update reported by GetUpdateState is downloaded.
		/// Progress, completion and status changes come through the events of IUpdateSource.
		/// </summary>
		IUpdateSource GetUpdateSource();

        /// <summary>
        /// adds a new cost category
        /// </summary>
        /// <param name="category"></param>
        void AddCostCategory(CostCategoryData category);

        /// <summary>
        /// changes a cost category
        /// </summary>
        /// <param name="category"></param>
        void EditCostCategory(CostCategoryData category);

        /// <summary>
        /// removes a cost category
        /// </summary>
        /// <param name="category"></param>
        void DeleteCostCategory(CostCategoryData category);

        /// <summary>
        /// retrieves the sql server connection string
        /// </summary>
        /// <returns> server connection string</returns>
        string GetServerConnection();

        /// <summary>
        /// creates Extensions for Timetrader
        /// </summary>
        void RawDBInit();

        /// <summary>
        /// The log and filter types come from XTBaseData, which this file does not import, so they
        /// are written fully qualified. The filter passed in has the same type that
        /// GetFilterOptions returns.
        /// </summary>
        ICollection<XTBaseData.DataContracts.LogData> GetLogEntries(XTBaseData.DataContracts.FilterData filter);

        /// <summary>
        /// The FilterData returned here is the type that GetLogEntries accepts.
        /// </summary>
        XTBaseData.DataContracts.FilterData GetFilterOptions();
    }
}
