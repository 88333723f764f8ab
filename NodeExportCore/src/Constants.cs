/*
 * Holds the shared format strings, ID prefixes and translation tables for the export. Each table
 * maps a source field or property name to a pair: the first item is the output name, and the
 * second is a format string, a label such as EMPLABEL or BILLTYPE, or empty.
 * ExportUnit.ToXElements passes EXPORTUNITTRANS to Tools.AddObjectXML and uses STDDECIMAL,
 * EMPLABEL and DECIMALFORMATCULTURE directly when it writes employee hours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NodeExportCore
{
    public static class Constants
    {
        //label for exportfilter
        public const string STDDATE = "yyyyMMdd";
        /// <summary>
        /// Custom format string made of two-digit hour and minute parts with no separator, used for
        /// the session start and end times.
        /// </summary>
        public const string STDTIMESPAN = "hhmm";
        /// <summary>
        /// Fixed six decimal places, so 2.5 formats as "2.500000" and 1.2345678 is rounded to
        /// "1.234568".
        /// </summary>
        public const string STDDECIMAL = "0.000000";
        public const string STDBOOL = "Y/N";

        /// <summary>
        /// Prefixed to numeric employee IDs in ExportUnit.ToXElements, so ID 7 is written as "EM7",
        /// and also given as the second item for the session employee ID.
        /// </summary>
        public const string EMPLABEL = "EM";
        /// <summary>
        /// Has the same value as EMPLABEL.
        /// </summary>
        public const string GRPLABEL = "EM";
        public const string PKLABEL = "PK";
        public const string PRLABEL = "PR";
        public const string ALLPCKLABEL = "ALL";

        /// <summary>
        /// Marker placed in the second item of the bill type fields instead of a format string;
        /// BILLTYPETRANS below gives the names for the numeric bill type values.
        /// </summary>
        public const string BILLTYPE = "BT";

        /// <summary>
        /// Invariant culture keeps "." as the decimal separator on every machine, so 2.5 becomes
        /// "2.500000" and never "2,500000".
        /// </summary>
        public static CultureInfo DECIMALFORMATCULTURE = CultureInfo.InvariantCulture;

        /// <summary>
        /// Package fields: dates use STDDATE, hours and costs use STDDECIMAL, and the two bill type
        /// fields carry the BILLTYPE marker.
        /// </summary>
        public static Dictionary<string, Tuple<string, string>> PACKAGETRANS = new Dictionary<string, Tuple<string, string>>()
        {
            { "NAME", Tuple.Create("Name", "")},
            { "KURZBESCHREIBUNG", Tuple.Create("Description", "") },
            { "STARTDAT", Tuple.Create("Startdate", STDDATE) },
            { "TERMIN", Tuple.Create("Targetdate", STDDATE) },
            { "SOLLSTUNDEN", Tuple.Create("Debithours", STDDECIMAL) },
            { "DEBITCOST", Tuple.Create("Debitcost", STDDECIMAL) },
            { "ISTSTUNDEN", Tuple.Create("Credithours", STDDECIMAL) },
            { "NETCOST", Tuple.Create("Netcost", STDDECIMAL) },
            { "GROSSCOST", Tuple.Create("Grosscost", STDDECIMAL) },
            { "OFFEREDHOURS", Tuple.Create("Offeredhours", STDDECIMAL) },
            { "OFFEREDCOST", Tuple.Create("Offeredcost", STDDECIMAL) },
            { "CALCHOURS", Tuple.Create("Calculatedhours", STDDECIMAL) },
            { "CALCULATEDCOST", Tuple.Create("Calculatedcost", STDDECIMAL) },
            { "PREPAREDHOURS", Tuple.Create("Preparedhours", STDDECIMAL) },
            { "PREPAREDCOST", Tuple.Create("Preparedcost", STDDECIMAL) },
            { "BILLEDHOURS", Tuple.Create("Billedhours", STDDECIMAL) },
            { "BILLEDCOST", Tuple.Create("Billedcost", STDDECIMAL) },
            { "AUFTRAGSNUMMER", Tuple.Create("Odernumber", "")},
            { "BILLTYPE", Tuple.Create("Billtype", BILLTYPE) },
            { "COSTBILLTYPE", Tuple.Create("CostBilltype", BILLTYPE) },
            { "CUSTOMERID", Tuple.Create("ClientID", "")},
        };

        /// <summary>
        /// Session fields: the start and end times use STDTIMESPAN, and the employee ID carries
        /// EMPLABEL rather than a format.
        /// </summary>
        public static Dictionary<string, Tuple<string, string>> SESSIONTRANS = new Dictionary<string, Tuple<string, string>>()
        {
            { "DATUM", Tuple.Create("Date", STDDATE) },
            { "STARTZEIT", Tuple.Create("StartTime", STDTIMESPAN) },
            { "ENDZEIT", Tuple.Create("EndTime", STDTIMESPAN) },
            { "STUNDEN", Tuple.Create("Hours", STDDECIMAL) },
            { "PAUSE", Tuple.Create("Pause", STDDECIMAL) },
            { "BEARBEITERID", Tuple.Create("EmployeeID", EMPLABEL) },
            { "KURZBESCHREIBUNG", Tuple.Create("Description", "")}, 
            { "STUNDENSATZINTERN", Tuple.Create("WageIntern", STDDECIMAL) },
            { "STUNDENSATZEXTERN", Tuple.Create("WageExtern", STDDECIMAL) },
            { "MEMO", Tuple.Create("Memo", "")},
        };

        public static Dictionary<string, Tuple<string, string>> EMPLOYEETRANS = new Dictionary<string, Tuple<string, string>>()
        {
            { "NAME", Tuple.Create("Login", "")},
            { "VORNAME", Tuple.Create("Firstname", "")},
            { "NACHNAME", Tuple.Create("Surname", "")},
            { "ARBEITSZEIT", Tuple.Create("WorkingHours", STDDECIMAL)},
            { "URLAUBSTAGE_PA", Tuple.Create("VacationDaysPerYear", STDDECIMAL)},
            { "URLAUBSKONTO", Tuple.Create("VacationDaysLeft", STDDECIMAL)},
            { "STUNDENKONTO", Tuple.Create("Overtime", STDDECIMAL)},
            { "KONTODATUM", Tuple.Create("OvertimeDate", STDDATE)},
            { "INITIAL", Tuple.Create("Initial", "")},
            { "STUNDENSATZINTERN", Tuple.Create("WageIntern", STDDECIMAL)},
        };

        /// <summary>
        /// Keys match the ExportUnit property names Hours, Cost, WageI and WageE; Pause has no
        /// entry here.
        /// </summary>
        public static Dictionary<string, Tuple<string, string>> EXPORTUNITTRANS = new Dictionary<string, Tuple<string, string>>()
        {
            { "Hours", Tuple.Create("ExportHours", STDDECIMAL) },
            { "Cost", Tuple.Create("ExportCost", STDDECIMAL) },
            { "WageI", Tuple.Create("ExportWageIntern", STDDECIMAL) },
            { "WageE", Tuple.Create("ExportWageExtern", STDDECIMAL) },
        };

        /// <summary>
        /// Export filter settings; every flag is marked with STDBOOL "Y/N", and ExportDate with
        /// STDDATE.
        /// </summary>
        public static Dictionary<string, Tuple<string, string>> EXPORTFILTERTRANS = new Dictionary<string, Tuple<string, string>>()
        {
            {"SettingsName", Tuple.Create("SettingsName", "")},
            {"XSLFilePath", Tuple.Create("XSLFileName", "")},
            {"Active", Tuple.Create("Active", STDBOOL)},
            {"ExportDate", Tuple.Create("ExportDate", STDDATE)},
            {"GenerateHTMLFile", Tuple.Create("GenerateHTMLFile", STDBOOL)},
            {"OpenHTMLFile", Tuple.Create("OpenHTMLFile", STDBOOL)},
            {"BilledNodesOnly", Tuple.Create("OnlyBilledNodes", STDBOOL)},
            {"PreparedNodesOnly", Tuple.Create("OnlyPreparedNodes", STDBOOL)}
        };

        public static Dictionary<string, Tuple<string, string>> EXPORTSESSFILTERTRANS = new Dictionary<string, Tuple<string, string>>()
        {
             {"UsePeriod", Tuple.Create("UsePeriod", STDBOOL)},
              {"SessionsFrom", Tuple.Create("PeriodStart", STDDATE)},
              {"SessionsUntil", Tuple.Create("PeriodEnd", STDDATE)},
              {"OnlyForCustomer", Tuple.Create("UseOnlyClient", STDBOOL)},
              {"CustomerID", Tuple.Create("OnlyClientID", "")},
              {"UseEmployeeFilterList", Tuple.Create("UseEmployeeFilter", STDBOOL)},
              {"LastMonth", Tuple.Create("LastMonth", STDBOOL)},
              {"LastWeek", Tuple.Create("LastWeek", STDBOOL)},
              {"LastNDays", Tuple.Create("LastDays", STDBOOL)},
              {"LastNDaysVal", Tuple.Create("LastDaysVal", STDBOOL)}
        };

        /// <summary>
        /// Only the values 0, 1 and 2 have entries, so looking up any other value with the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> BILLTYPETRANS = new Dictionary<int, string>()
        {
            {0, "Mixed" }, {1, "Offered" }, {2, "Credit" }
        };
    }
}
