using System;
using System.Configuration;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using XTCore.Employees;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTModel;

namespace XTCore.Settings
{
    /// <summary>
    /// XTSettings Class for handling global and user settings
    /// </summary>
    public class XTSettings
    {
        /// <summary>
        /// Sets the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="FileNotFoundException">Throws an exception if file or method cannot be loaded</exception>
        // Dynamic LINK Library import to set DB Key.
        // No Key = No Database Access.
        [DllImport("Decrypter.dll")]
        public static extern void SetKey(byte[] key);

        /// <summary>
        /// Gets the password from encrypter DLL.
        /// </summary>
        /// <param name="Input">Encrypted text.</param>
        /// <returns>returns the encrypted text to clear text</returns>
        /// <exception cref="FileNotFoundException">Throws an exception if file or method cannot be loaded</exception>
        [DllImport("Decrypter.dll")]
        public static extern string GetPwd(string Input);

        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>
        /// The application.
        /// </value>
        ///       
        protected XTApplication _application = null;
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>
        /// The user settings.
        /// </value>
        protected UserSettings _userSettings = null;

        /// <summary>
        /// Gets a value indicating whether [show actual work].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show actual work]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowActualWork
        {
            get
            {
                // Without an application there are no user settings, so actual work is always
                // shown.
                if (UserSettings == null) // If not set if this is a client session, override always with true
                    return true;

                return UserSettings.SharedSettings.ShowActualWork;
            }
        }
        /// <summary>
        /// These flags fall back to false when no user settings can be loaded.
        /// </summary>
        public bool ShowFinishedWork { get { if (UserSettings == null) return false; return UserSettings.SharedSettings.ShowFinishedWork; } }
        public bool JustUserAP { get { if (UserSettings == null) return false; return UserSettings.SharedSettings.JustUserAP; } }

        /// <summary>
        /// Gets or sets a value indicating whether [booking without time].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [booking without time]; otherwise, <c>false</c>.
        /// </value>
        public bool BookingWithoutTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow session overlap].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow session overlap]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowSessionOverlap { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [deny booking before account date].
        /// </summary>
        /// <value>
        /// <c>true</c> if [deny booking before account date]; otherwise, <c>false</c>.
        /// </value>
        public bool DenyBookingBeforeAccountDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use LDAP authentication].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use LDAP authentication]; otherwise, <c>false</c>.
        /// </value>
        public bool UseLDAPAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the booking days.
        /// </summary>
        /// <value>
        /// The booking days.
        /// </value>
        public short BookingDays { get; set; }

        /// <summary>
        /// Gets or sets the snap value.
        /// </summary>
        /// <value>
        /// The snap value.
        /// </value>
        public short SnapValue { get; set; }

        /// <summary>
        /// The user time zone
        /// </summary>
        protected TimeZoneInfo _userTimeZone = TimeZoneInfo.Local;

        /// <summary>
        /// Gets the user time zone.
        /// </summary>
        /// <value>
        /// The user time zone.
        /// </value>
        public TimeZoneInfo UserTimeZone { get { return _userTimeZone; } }

        /// <summary>
        /// Gets or sets the favourite ids.
        /// </summary>
        /// <value>
        /// The favourite ids.
        /// </value>
        public System.Collections.Generic.ICollection<System.Collections.Generic.ICollection<long>> FavouriteIDs { get; set; }

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>
        /// The user settings.
        /// </value>
        public UserSettings UserSettings
        {
            get
            {
                // User settings are loaded once, on first access, from the logged-in user; this
                // needs a login user whenever an application is set.
                if (_userSettings == null && _application != null)
                    _userSettings = _application.LoginUser.GetEmployeeSettings(_application);
                    return _userSettings;
            }
        }

        /// <summary>
        /// The global settings
        /// </summary>
        public GlobalSettingsData _globalSettings = null;
        /// <summary>
        /// Gets the global settings.
        /// </summary>
        /// <value>
        /// The global settings.
        /// </value>
        public GlobalSettingsData GlobalSettings
        {
            get
            {
                // Global settings are built once, on first access, from the current flag
                // properties, and are cached after that.
                if (_globalSettings == null && _application != null)
                    _globalSettings = CreateGlobalSettings();
                return _globalSettings;
            }
        }

        /// <summary>
        /// Creates the global settings.
        /// </summary>
        /// <returns></returns>
        private GlobalSettingsData CreateGlobalSettings()
        {
            // AllowFastLogon, DenyFutureBooking, EnableExceededReport and OnlyShowOwnSessions
            // start at fixed defaults here; LoadSettings overwrites them from the database
            // afterwards.
            GlobalSettingsData Data = new GlobalSettingsData()
            {
                DenyBookingBeforeAccountDate = DenyBookingBeforeAccountDate,
                AllowSessionOverlap = AllowSessionOverlap,
                BookingWithoutTime = BookingWithoutTime,
                UseLDAPAuthentication = UseLDAPAuthentication,
                AllowFastLogon = false,
                DenyFutureBooking = true,
                EnableExceededReport = false,
                OnlyShowOwnSessions = false
            };

            return Data;
        }

        /// <summary>
        /// Gets the database path.
        /// </summary>
        /// <value>
        /// The database path.
        /// </value>
        public static string DBPath { get{ if (string.IsNullOrEmpty(_dbPath)) _dbPath = GetDbPath();  return _dbPath; } set { _dbPath = value; } }

        /// <summary>
        /// The database path
        /// </summary>
        protected static string _dbPath = "";

        /// <summary>
        /// Saves the global settings.
        /// </summary>
        /// <param name="data">The data.</param>
        public void SaveGlobalSettings(GlobalSettingsData data)
        {
            ///Only supervisors can save global settings. So the request will be denied if the user is not supervisor..
            if (_application.Access.IsSupervisor)
            {
                // The flag properties and the cached object are both updated, because SaveSettings
                // writes the first four flags from the properties and the rest from the cached
                // object.
                AllowSessionOverlap = data.AllowSessionOverlap;
                BookingWithoutTime = data.BookingWithoutTime;
                DenyBookingBeforeAccountDate = data.DenyBookingBeforeAccountDate;
                UseLDAPAuthentication = data.UseLDAPAuthentication;
                _globalSettings = data;
                SaveSettings();
            }
            else
            {
                // A denied save is only traced; the caller is not told that nothing was stored.
                Trace.TraceError("Cannot save global setting for user " + _application.LoginUser.Login + "due to lack of rights");
            }
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        /// <param name="application">The application.</param>
        public void LoadSettings(XTApplication application)
        {
            // Only the first config row marked active is read; with none, or with no XML, an empty
            // GlobalSettings element is used so every flag takes its default.
            _application = application;
            Entities db = XTDatabase.XTDatabase.GetContext();
            CONFIG dbConfig = db.CONFIG.Where(conf => conf.AKTIV == "Y").FirstOrDefault();
            XElement globalConfig;
            // A config without Settings on startup would otherwise cause a crash
            if (dbConfig != null && dbConfig.XMLGLOBALSETTINGS != null)
                globalConfig = XDocument.Parse(dbConfig.XMLGLOBALSETTINGS).Element("GlobalSettings");
            else
            {
                XDocument doc = new XDocument();
                globalConfig = new XElement("GlobalSettings");
                doc.Add(globalConfig);
            }

            BookingWithoutTime = Tools.ParseXMLBoolElement(globalConfig, "BookingWithoutTime", false);
            AllowSessionOverlap = Tools.ParseXMLBoolElement(globalConfig, "AllowSessionOverlap", false);
            DenyBookingBeforeAccountDate = Tools.ParseXMLBoolElement(globalConfig, "DenyBookingBeforeAccountDate", false);
            UseLDAPAuthentication = Tools.ParseXMLBoolElement(globalConfig, "UseLDAPAuthentication", false);
            // Reading GlobalSettings here builds the cached object from the four flags just set,
            // so those assignments must come first.
            GlobalSettings.DenyFutureBooking = Tools.ParseXMLBoolElement(globalConfig, "DenyFutureBooking", true);
            GlobalSettings.OnlyShowOwnSessions = Tools.ParseXMLBoolElement(globalConfig, "OnlyShowOwnSessions", false);
            GlobalSettings.EnableExceededReport = Tools.ParseXMLBoolElement(globalConfig, "EnableExceededReport", false);

            if (dbConfig != null)
            {
                // Database logging is on only for a log level above 0; a missing level counts as
                // 0.
                _application.GetLog().DoLog = (dbConfig.LOGLEVEL ?? 0) > 0;
                SnapValue = (short)(dbConfig.SNAPVALUE ?? 0);
                GlobalSettings.AllowFastLogon = dbConfig.ALLOWFASTLOGON == "Y";
            }
            // The exceeded report is switched off whenever no SMTP host is configured, whatever
            // the stored value says.
            if (string.IsNullOrEmpty(((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Host))
            {
                GlobalSettings.EnableExceededReport = false;
            }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public   void SaveSettings()
        {
            Entities db = XTDatabase.XTDatabase.GetContext();
            // SingleOrDefault throws if more than one config row is active, while LoadSettings
            // takes the first one.
            CONFIG dbConfig = db.CONFIG.Where(conf => conf.AKTIV == "Y").SingleOrDefault();

            if (dbConfig != null)
            {
                _application.GetLog().DoLog = (dbConfig.LOGLEVEL ?? 0) > 0;
                dbConfig.SNAPVALUE = SnapValue;
            }
            else
            {
                // With no active row a new one is created with logging off and an empty settings
                // document.
                dbConfig = new CONFIG();
                dbConfig.XMLGLOBALSETTINGS = "<GlobalSettings/>";
                dbConfig.LOGLEVEL = (short)0;
                dbConfig.SNAPVALUE = SnapValue;
                dbConfig.AKTIV = "Y";
                dbConfig.GUID = Guid.NewGuid().ToString();
                db.CONFIG.Add(dbConfig);
            }

            // This reads the cached global settings directly, so they must have been created or
            // set before saving.
            dbConfig.ALLOWFASTLOGON = _globalSettings.AllowFastLogon ? "Y" : "N";

            XDocument doc;
            XElement globalConfig;
            if (dbConfig.XMLGLOBALSETTINGS != null)
            {
                doc = XDocument.Parse(dbConfig.XMLGLOBALSETTINGS);
                globalConfig = doc.Element("GlobalSettings");
            }
            else
            {
                doc = new XDocument();
                globalConfig = new XElement("GlobalSettings");
                doc.Add(globalConfig);
            }

            // Only these seven elements are rewritten; any other elements in the stored XML are
            // kept.
            Tools.SetXMLBoolElement(globalConfig, "BookingWithoutTime", BookingWithoutTime);
            Tools.SetXMLBoolElement(globalConfig, "AllowSessionOverlap", AllowSessionOverlap);
            Tools.SetXMLBoolElement(globalConfig, "DenyBookingBeforeAccountDate", DenyBookingBeforeAccountDate);
            Tools.SetXMLBoolElement(globalConfig, "UseLDAPAuthentication", UseLDAPAuthentication);
            Tools.SetXMLBoolElement(globalConfig, "DenyFutureBooking", GlobalSettings.DenyFutureBooking);
            Tools.SetXMLBoolElement(globalConfig, "OnlyShowOwnSessions", GlobalSettings.OnlyShowOwnSessions);
            Tools.SetXMLBoolElement(globalConfig, "EnableExceededReport", GlobalSettings.EnableExceededReport);

            StringWriter sw = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.ConformanceLevel = ConformanceLevel.Auto;
            // The XML is written indented with tabs and without a declaration, so the stored text
            // is the bare GlobalSettings element.
            settings.OmitXmlDeclaration = true;
            XmlWriter writer = XmlWriter.Create(sw, settings);
            doc.WriteTo(writer);
            writer.Flush();

            dbConfig.XMLGLOBALSETTINGS = sw.GetStringBuilder().ToString();

            db.SaveChanges();
            // The saved XML is written into the audit log, so each change of global settings can
            // be traced.
            _application.GetLog().AddLog(SharedConst.ACTION_SAVESETTINGS, "Saving Global Settings: " + dbConfig.XMLGLOBALSETTINGS, 0, 0,"","");
        }

        /// <summary>
        /// Loads the user settings.
        /// </summary>
        /// <param name="employee">The employee.</param>
        public  void LoadUserSettings(Employee employee)
        {
            _userSettings = employee.GetEmployeeSettings(_application);

            try
            {
                // A missing TimeZone entry or an unknown id throws, and both fall back to the
                // local time zone.
                string id = _userSettings.SharedSettings.UserValues["TimeZone"];
                _userTimeZone = TimeZoneInfo.FindSystemTimeZoneById(id);
            }

            catch (Exception)
            {
                _userTimeZone = TimeZoneInfo.Local;
            }
        }

        /// <summary>
        /// Saves the user settings.
        /// </summary>
        /// <param name="employee">The employee.</param>
        /// <param name="settings">The settings.</param>
        public  void SaveUserSettings(Employee employee, UserSettingsData settings)
        {
            // The new data replaces the shared part of the loaded user settings; favourite ids are
            // kept.
            this.UserSettings.SharedSettings = settings;

            employee.StoreEmployeeSettings(this.UserSettings, null);

            // The time zone is checked for the key first, but an unknown id still falls back to
            // local time.
            if (this.UserSettings.SharedSettings.UserValues.ContainsKey("TimeZone"))
            {
                try
                {
                    string id = _userSettings.SharedSettings.UserValues["TimeZone"];
                    _userTimeZone = TimeZoneInfo.FindSystemTimeZoneById(id);
                }

                catch (Exception)
                {
                    _userTimeZone = TimeZoneInfo.Local;
                }
            }
            else
            {
                _userTimeZone = TimeZoneInfo.Local;
            }
        }

        /// <summary>
        /// Saves the user settings.
        /// </summary>
        /// <param name="employee">The employee.</param>
        /// <param name="settings">The settings.</param>
        public  void SaveUserSettings(Employee employee, UserSettings settings)
        {
            // The whole settings object is replaced, favourite ids included, before it is stored.
            _userSettings = settings;

            employee.StoreEmployeeSettings(this.UserSettings, null);

            try
            {
                string id = _userSettings.SharedSettings.UserValues["TimeZone"];
                _userTimeZone = TimeZoneInfo.FindSystemTimeZoneById(id);
            }

            catch (Exception)
            {
                _userTimeZone = TimeZoneInfo.Local;
            }

        }

        private static string GetDbPath ()
        {
            // The config setting takes priority; the INI file is read only when it is empty or
            // blank.
            string val = ConfigurationManager.AppSettings["DatabasePath"];
            if (String.IsNullOrWhiteSpace(val))
            {
                //Read INI file if the entry in the config file is empty
                StreamReader sr = new StreamReader(Constants.INIFILENAME);
                string line;
                do
                {
                    // Returns an empty path when the INI file has no DATABASEPATH line.
                    if (sr.EndOfStream)
                    { return ""; }

                    line = sr.ReadLine();
                } while (!line.ToUpper().StartsWith("DATABASEPATH="));
                // 13 is the length of "DATABASEPATH=", so for example "DatabasePath=C:\db.fdb"
                // gives "C:\db.fdb"; the key match ignores case.
                return line.Substring(13);

            }
            return val;
        }

        /// <summary>
        /// Returns the cleartext password either from unencrypted config or from encrypted.
        /// </summary>
        /// <returns>A string with the cleartext password</returns>
        public static string GetDbPassword()
        {
            string pwd = ConfigurationManager.AppSettings["DBPassword"];
            string encryptedpwd = ConfigurationManager.AppSettings["DBPasswordEncrypted"];
            // An encrypted password, when present, takes priority over the plain one.
            if (!String.IsNullOrWhiteSpace(encryptedpwd))
            {
                pwd = Encrypter.DecryptStringBase64(encryptedpwd);
            }
            return pwd;
        }

        /// <summary>
        /// Checks the booking days.
        /// </summary>
        /// <param name="bookingDate">The booking date.</param>
        /// <returns>true if the booking date lies within the allowed number of booking days</returns>
        public   bool CheckBookingDays(DateTime bookingDate)
        {
           // The limit counts working days back from today in UTC; for example, with 2 booking
           // days on a Monday, the earliest allowed date is the previous Thursday.
           return InterfaceTools.AddWorkingDays(Tools.CurrentUtcDateTime.Date, -_application.LoginUser.BookingDays) <= bookingDate;
        }
    }
}
