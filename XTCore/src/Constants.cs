using System;

namespace XTCore
{
    /// <summary>
    /// Shared file names, type codes, access-right letters and the default time zone.
    /// </summary>
    public class Constants
    {
        public static readonly Byte[] PWDKEYPART1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static readonly Byte[] PWDKEYPART2 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string INIFILENAME = "projektxt.ini";
        public static string PWDFILENAME = "projektxt.pwd";
        public static string LICFILENAME = "projekxt.lic";
        public static string LOGSUBPATH = "log";
        /// <summary>
        /// Marker text put in place of a memo that has not been loaded; it must not be saved as
        /// real memo content.
        /// </summary>
        public static string MEMO_UNLOADED = "<<<MemoUnloaded>>>";

        /// <summary>
        /// Type codes run 4601 to 4612 and identify the kind of record; keep them unique.
        /// </summary>
        public static Int16 DATATYPE_SESSION = 4601;
        public static Int16 DATATYPE_PACKAGE = 4602;
        public static Int16 DATATYPE_PROJECT = 4603;
        public static Int16 DATATYPE_EMPLOYEE = 4604;
        public static Int16 DATATYPE_COST = 4605;
        public static Int16 DATATYPE_ACCESS = 4606;
        public static Int16 DATATYPE_CUSTOMER = 4607;
        public static Int16 DATATYPE_GROUP = 4608;
        public static Int16 DATATYPE_ATTACHMENT = 4609;
        public static Int16 DATATYPE_ATTACHMENTTYPE = 4610;
        public static Int16 DATATYPE_WORKPLAN = 4611;
        public static Int16 DATATYPE_HOURS = 4612;

        /// <summary>
        /// Each access right is a single letter, so a set of rights can be kept as a string of
        /// letters; no two rights may share a letter.
        /// </summary>
        public static Char ACC_FULL = 'V';          // Full Access
        public static Char ACC_READ = 'L';          // Readonly
        public static Char ACC_LOCALADMIN = 'P';    // PL Admin for own package
        public static Char ACC_ADDSESSION = 'A';    // User might add own sessions
        public static Char ACC_SUPERVISOR = 'S';    // User is supervisor, gets all data
        public static Char ACC_ADD = 'H';           // User is allowed add case data (time, cost, meetings)
        public static Char ACC_EDIT = 'E';          // User is allowed edit/edit session data, case data
        public static Char ACC_DELETE = 'D';        // User is allowed delete sessions, case data
        public static Char ACC_ACCOUNTANCY = 'B';   // User is allowed to edit accounting data
        public static Char ACC_COSTS = 'C';         // User is allowed to edit costs
        public static Char ACC_WEB = 'I';           // User is allowed to Connect to WebApp
        public static Char ACC_TREE = 'T';           // User is allowed view leafes on other nodes in treeview
        public static Char ACC_EXPANDTREE = 'K';     // Treeview is expanded by default

        /// <summary>
        /// Looked up by its Windows time zone ID (IANA ID off Windows) when the class is first used; a system without
        /// this zone makes type initialization fail.
        /// </summary>
        public static readonly TimeZoneInfo DefaultSessionTimeZone = TimeZoneInfo.FindSystemTimeZoneById(Environment.OSVersion.Platform == PlatformID.Win32NT ? "W. Europe Standard Time" : "Europe/Berlin");
    }
}
