/*
 * Gathers shared values in one static class: service address suffixes, input-validation patterns,
 * numeric action codes, date/time/number format strings, file names and default folders, a
 * keep-alive interval and URLs. Most members are compile-time constants. The rest are static
 * fields that the type initializer sets once per process, in textual order, so the folder paths
 * and the export file name are fixed once the class has been initialized.
 */
namespace DalteRen
{
    using System;
    using System.Linq.Expressions;
    using System.IO;
    using System.ServiceModel;

    public class SharedConst
    {
        /// <summary>
        /// Midnight of the day after DateTime.MinValue, which leaves one day of headroom, so
        /// subtracting a day cannot throw ArgumentOutOfRangeException.
        /// </summary>
        public static readonly DateTime MINDATE = DateTime.MinValue.AddDays(1).Date;
        /// <summary>
        /// AddDays(-1) followed by .Date gives midnight of the day before the last representable
        /// day, so adding one day still stays within DateTime range.
        /// </summary>
        public static readonly DateTime MAXDATE = DateTime.MaxValue.AddDays(-1).Date;

        public const string XTAddressSuffix = "XTService/";
        public const string PackageAddressSuffix = "XTPackage/";
        public const string CustomerAddressSuffix = "XTCustomer/";
        public const string EmployeeAddressSuffix = "XTEmployee/";

        /// <summary>
        /// The pattern is anchored with ^…$ and uses +, so an empty caption fails. It allows word
        /// characters and the listed punctuation, but not tabs or line breaks.
        /// </summary>
        public const string CaptionRegEx = @"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$";
        /// <summary>
        /// Uses *, so an empty description matches. The \x20-\x7F range admits ASCII from space to
        /// DEL, and \0 admits NUL, but tab, CR and LF are still rejected.
        /// </summary>
        public const string DescriptionRegEx = @"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'^$=""\[\]\x20-\x7F\0.]*$";
        /// <summary>
        /// Same character set as DescriptionRegEx plus \t, \r and \n, so multi-line memo text
        /// passes; empty text also matches.
        /// </summary>
        public const string MemoRegEx = @"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'$=^""\[\]\x20-\x7F\t\r\n\0.]*$";
        public const string MailRegEx = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
        public const string ProjektXTUrlPrefix = @"projektxt:";

        #region Actiondefines

        /// <summary>
        /// Every code is its index plus a shared base of 4200, so this one is 4201. These are
        /// static fields rather than consts, so they cannot be used as switch case labels.
        /// </summary>
        public static short ACTION_CREATEPROJECT = 1 + 4200;
        public static short ACTION_CREATEPACKAGE = 2 + 4200;
        public static short ACTION_DELETENODE = 3 + 4200;
        public static short ACTION_EDITNODE = 4 + 4200;
        public static short ACTION_COPYNODE = 5 + 4200;
        public static short ACTION_MOVENODE = 6 + 4200;
        public static short ACTION_DEDUCT = 7 + 4200;
        public static short ACTION_CALCDEBITHOURS = 8 + 4200;
        public static short ACTION_CREATESESSION = 9 + 4200;
        public static short ACTION_EDITSESSION = 10 + 4200;
        public static short ACTION_DELETESESSION = 11 + 4200;
        public static short ACTION_MOVESESSIONS = 12 + 4200;
        public static short ACTION_LOGON = 13 + 4200;
        public static short ACTION_LOGONFAILED = 14 + 4200;
        public static short ACTION_LOGOFF = 15 + 4200;
        public static short ACTION_EDITEMPRIGHTS = 16 + 4200;
        public static short ACTION_EDITNODERIGHTS = 17 + 4200;
        public static short ACTION_ENTERVACATION = 18 + 4200;
        public static short ACTION_ENTERILLNESS = 19 + 4200;
        public static short ACTION_FILLVACATION = 20 + 4200;
        public static short ACTION_CALCHOURACCOUNT = 21 + 4200;
        public static short ACTION_CRITICALERROR = 22 + 4200;
        public static short ACTION_PROGRAMSTART = 23 + 4200;
        public static short ACTION_ERROR = 24 + 4200;
        public static short ACTION_CHANGENODE = 25 + 4200;
        public static short ACTION_CREDITHOURERROR = 26 + 4200;
        /// <summary>
        /// Index 27 is not used, so the codes are not contiguous: ACTION_CREDITHOURERROR is 4226
        /// and this one is 4228.
        /// </summary>
        public static short ACTION_MODIFYWAGES = 28 + 4200;
        public static short ACTION_DBTRANSACTION = 29 + 4200;
        public static short ACTION_SEARCH = 30 + 4200;
        public static short ACTION_CREATEWORKPLAN = 31 + 4200;
        public static short ACTION_EDITWORKPLAN = 32 + 4200;
        public static short ACTION_DELETEWORKPLAN = 33 + 4200;
        public static short ACTION_EDITEMPLOYEE = 34 + 4200;
        public static short ACTION_ADDCREDITHOURS = 35 + 4200;
        public static short ACTION_CHANGEHOURS = 36 + 4200;
        public static short ACTION_EDITCOST = 37 + 4200;
        public static short ACTION_ADDCOST = 38 + 4200;
        public static short ACTION_DELETECOST = 39 + 4200;
        public static short ACTION_CREATECOST = 40 + 4200;
        public static short ACTION_MOVECOST = 41 + 4200;
        public static short ACTION_CALCDEBITCOST = 42 + 4200;
        public static short ACTION_CHANGEACCOUNTDATA = 43 + 4200;
        public static short ACTION_FINISHNODE = 44 + 4200;
        public static short ACTION_ADDEMPTONODE = 45 + 4200;
        public static short ACTION_REMOVEEMPFROMNODE = 46 + 4200;
        public static short ACTION_CHANGEDEBITHOUR = 47 + 4200;
        public static short ACTION_CHANGEILLHOUR = 48 + 4200;
        public static short ACTION_CHANGEVACATIONHOUR = 49 + 4200;
        public static short ACTION_CHANGESPECIALHOUR = 50 + 4200;
        public static short ACTION_ADDSUBSTRACTION = 51 + 4200;
        public static short ACTION_DELETEHISTORY = 52 + 4200;
        public static short ACTION_ADDCONTACTTONODE = 53 + 4200;
        public static short ACTION_REMOVECONTACTFROMNODE = 54 + 4200;
        public static short ACTION_SETEMPLOYEEPASSWORD = 55 + 4200;
        public static short ACTION_CHANGEACCESS = 56 + 4200;
        public static short ACTION_CUSTOMERADD = 57 + 4200;
        public static short ACTION_CUSTOMERDEL = 58 + 4200;
        public static short ACTION_CUSTOMEREDIT = 59 + 4200;
        public static short ACTION_EMPLOYEEADD = 60 + 4200;
        public static short ACTION_EMPLOYEEDEL = 61 + 4200;
        public static short ACTION_CHANGETABLEACCESS = 62 + 4200;
        public static short ACTION_CHANGEGLOCALACCESS = 63 + 4200;
        public static short ACTION_CHANGENODEEMPLOYEES = 64 + 4200;
        public static short ACTION_BEQUEATHDATES = 65 + 4200;
        public static short ACTION_BEQUEATHEMPLOYEES = 66 + 4200;
        public static short ACTION_CALCULATEHOURS = 67 + 4200;
        public static short ACTION_BEQUEATHCUSTOMER = 68 + 4200;
        public static short ACTION_SAVESETTINGS = 69 + 4200;
        public static short ACTION_SETNODESTATE = 70 + 4200;
        public static short ACTION_EDITCOSTCATEGORY = 71 + 4200;
        public static short ACTION_DELETECOSTCATEGORY = 72 + 4200;
        public static short ACTION_CREATECOSTCATEGORY = 73 + 4200;
        public static short ACTION_ENTERHOLIDAY = 74 + 4200;
        public static short ACTION_BEQUEATHWAGES = 75 + 4200;
        public static short ACTION_REMOVEHOLIDAY = 76 + 4200;
        public static short ACTION_SETNODEPROGRESS = 77 + 4200;

        public static short ACTION_GROUPCREATE = 78 + 4200;
        public static short ACTION_GROUPEDIT = 79 + 4200;
        public static short ACTION_GROUPDELETE = 80 + 4200;
        public static short ACTION_GROUPSETEMPLOYEES = 81 + 4200;
        public static short ACTION_GROUPREMOVEEMPLOYEES = 82 + 4200;

        public static short ACTION_PACKAGESETGROUPS = 83 + 4200;

        public static short ACTION_INHERITDATES = 84 + 4200;
        public static short ACTION_REMOVEEMPFROMNODES = 85 + 4200;

        public static short ACTION_REMOVEVACATION = 86 + 4200;
        public static short ACTION_REMOVEILLNESS = 87 + 4200;

        /// <summary>
        /// Highest code here, 88 + 4200 = 4288; any new code must fit in a short (maximum 32767).
        /// </summary>
        public static short ACTION_ADJUSTDATES = 88 + 4200;

        #endregion // Actiondefines

        #region Formatdefines

        /// <summary>
        /// Zero-padded year, month and day, so the resulting strings sort chronologically as text.
        /// </summary>
        public const string Format_STDDATE = @"yyyyMMdd";
        /// <summary>
        /// HH is the 24-hour clock, so 14:05 formats as "1405".
        /// </summary>
        public const string Format_STDTIME = @"HHmm";
        /// <summary>
        /// For a TimeSpan, hh is the hours component (0–23) and leaves out whole days, so 1 day 2 h
        /// 30 min formats as "0230".
        /// </summary>
        public const string Format_STDTIMESPAN = @"hhmm";
        /// <summary>
        /// Always gives six decimal places and at least one integer digit: 1.5 becomes "1.500000".
        /// </summary>
        public const string Format_STDDECIMAL = @"0.000000";

        #endregion // Formatdefines

        #region Filedefines

        public const string XMLFILESUFFIX = @".xml";
        public const string HTMLFILESUFFIX = @".html";
        public const string STDOUTPUTNAME = @"XMLExport";
        public const string XMLEXPORT = @"XML Export";
        public const string XMLCHARSET = @"utf-8";

        public const string XT_CLIENT_EXE = @"XTDesktop.exe";
        public const string CLIENT_UPDATE_ZIP = @"ClientUpdate.zip";
        public const string XT_UPDATE_ZIP = @"_Update.zip";

        /// <summary>
        /// Static initializers run in textual order, so this must stay above the two paths that are
        /// built from it.
        /// </summary>
        public static string DEFAULT_DOCSPATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static string DEFAULT_PROJECTXTPATH = Path.Combine(DEFAULT_DOCSPATH, @"ProjektXT");
        /// <summary>
        /// DateTime.Now is read only once, at type initialization, so the name is "XMLExport" plus
        /// that day's yyyyMMdd plus ".xml", and it does not change if the process runs past
        /// midnight.
        /// </summary>
        public static string STDFILENAME = STDOUTPUTNAME + DateTime.Now.ToString(Format_STDDATE) + XMLFILESUFFIX;
        public static string DEFAULT_XSLPATH = Path.Combine(DEFAULT_DOCSPATH, @"ProjektXT", @"Stylesheets");

        #endregion // Filedefines

        #region Util

        /// <summary>
        /// The constructor arguments are hours, minutes and seconds, so the interval is five
        /// minutes.
        /// </summary>
        public static readonly TimeSpan WcfClientKeepConnectionKeepAlive = new TimeSpan(0, 5, 0);

        #endregion // Util

        #region UrlDefines
        public static string FORUM_URL = @"https://www.booking.example/xtforum";
        public static string ONLINEHELP_URL = @"https://www.vendor.example/ProjektXT/doku.php";
        #endregion // UrlDefines

    
        public const short VISIBILITY_LOCAL = 1;
        public const short VISIBILITY_WEB = 2;

        public static string MEMO_UNLOADED = @"<<<MemoUnloaded>>>";

    }
}
