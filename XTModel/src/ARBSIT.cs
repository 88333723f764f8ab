/*
 * Entity for an ARBSIT record tied to one ARBPAK and one MITARBEI through virtual references,
 * holding date, times, hours, costs, hourly rates and free user texts. Flag-like fields such as
 * BEZAHLT, OFFEN, BERECHNEN and PRIVAT are strings, not booleans.
 */
using System;
using System.Data.SqlClient;


namespace XTModel
{
    public class ARBSIT
    {
        public int ARBEITSPAKETID { get; set; }
        public System.DateTime DATUM { get; set; }
        /// <summary>
        /// STARTZEIT is required, while ENDZEIT is nullable, so an entry can exist with a start but
        /// no end.
        /// </summary>
        public System.TimeSpan STARTZEIT { get; set; }
        public int ARBEITSSITZUNGSID { get; set; }
        public Nullable<TimeSpan> ENDZEIT { get; set; }
        /// <summary>
        /// STUNDEN, KOSTEN, the two rates and PAUSE are nullable decimals, so null is distinct from
        /// zero.
        /// </summary>
        public Nullable<decimal> STUNDEN { get; set; }
        public string KURZBESCHREIBUNG { get; set; }
        public string MEMO { get; set; }
        public string BEZAHLT { get; set; }
        public Nullable<int> BEARBEITERID { get; set; }
        public string OFFEN { get; set; }
        public Nullable<decimal> KOSTEN { get; set; }
        public string BERECHNEN { get; set; }
        public string ABZURECHNEN { get; set; }
        public Nullable<decimal> STUNDENSATZINTERN { get; set; }
        public Nullable<decimal> STUNDENSATZEXTERN { get; set; }
        public Nullable<decimal> PAUSE { get; set; }
        public string WORTPROTOKOLL { get; set; }
        public string PRIVAT { get; set; }
        public string USERTEXT1 { get; set; }
        public string USERTEXT2 { get; set; }
        public string USERTEXT3 { get; set; }
        public string USERTEXT4 { get; set; }
        public string USERTEXT5 { get; set; }
        public string USERTEXT6 { get; set; }
        public string USERTEXT7 { get; set; }
        public string USERTEXT8 { get; set; }
        public string USERTEXT9 { get; set; }
        public string USERTEXT10 { get; set; }
        /// <summary>
        /// UTC_START and UTC_END map to the TIMESTAMP columns that UpdateFrom35To36 adds; rows
        /// older than that update hold null here.
        /// </summary>
        public Nullable<DateTime> UTC_START { get; set; }
        public Nullable<DateTime> UTC_END { get; set; }
        public virtual ARBPAK ARBPAK { get; set; }
        public virtual MITARBEI MITARBEI { get; set; }
    }
}
