/*
 * A serializable record of one logged event: its ID, timestamp, user, a short action code, the
 * type and ID of the affected data, free text, and before/after data as strings.
 */
using System;
using System.Runtime.Serialization;

using DalteRen;

namespace XTBaseData.DataContracts
{
    [Serializable]
    [DataContract]
    public class LogData
    {
        [DataMember]
        public int AutoID { get; set; }
        [DataMember]
        public DateTime LogDate { get; set; }
        [DataMember]
        public int UserID { get; set; }
        [DataMember]
        public short ActionID { get; set; }
        [DataMember]
        public short DataTypeID { get; set; }
        [DataMember]
        public int DataID { get; set; }
        [DataMember]
        public string LogText { get; set; }
        [DataMember]
        public string DataBefore { get; set; }
        [DataMember]
        public string DataAfter { get; set; }

        /// <summary>
        /// Creates an empty instance and passes it, along with this one, to
        /// InterfaceTools.CloneForType; the result holds whatever that call puts into it.
        /// </summary>
        public LogData Clone() {
            LogData n = new LogData();
            InterfaceTools.CloneForType<LogData>(this, n);   
            return n;
        }

    }
}
