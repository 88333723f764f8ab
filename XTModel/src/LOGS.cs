/*
 * Entity for one log entry with a timestamp, user, action, type and target row id, all nullable,
 * plus text fields.
 */
using System;

namespace XTModel
{
    public class LOGS
    {
        public System.Nullable<System.DateTime> LOGTIMESTAMP { get; set; }
        public System.Nullable<int> USERID { get; set; }
        public System.Nullable<short> ACTIONID { get; set; }
        public System.Nullable<short> TYPEID { get; set; }
        public Nullable<int> DATAID { get; set; }
        public string LOGTEXT { get; set; }
        public int AUTOID { get; set; }
        /// <summary>
        /// DATABEFORE and DATAAFTER map to the text blob columns that UpdateFrom44To45 adds.
        /// </summary>
        public string DATABEFORE { get; set; }
        public string DATAAFTER { get; set; }
    }
}
