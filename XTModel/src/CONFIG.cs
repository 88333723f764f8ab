/*
 * Entity for the CONFIG row whose DBVERSION CheckDBUpdate reads and rewrites, choosing the row
 * where AKTIV is 'Y'.
 */
using System;

namespace XTModel
{
    public class CONFIG
    {
        public string AKTIV { get; set; }
        public Nullable<int> DBVERSION { get; set; }
        public Nullable<int> MINPROGBUILDNUMBER { get; set; }
        public Nullable<int> SNAPVALUE { get; set; }
        public string ALLOWFASTLOGON { get; set; }
        public Nullable<short> LOGLEVEL { get; set; }
        public string USERFIELDDEF { get; set; }
        public Nullable<int> DEDUCTLOCKID { get; set; }
        public Nullable<System.DateTime> DEDUCTLOCKTIMESTAMP { get; set; }
        public string XMLGLOBALSETTINGS { get; set; }
        /// <summary>
        /// Added by UpdateFrom36To37, filled with a generated UUID string per row and made the
        /// primary key.
        /// </summary>
        public string GUID { get; set; }
    }
}
