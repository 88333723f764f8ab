/*
 * Wraps the list of ExportEntry items returned by ExportHours, CalculateHours and SessionList.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class ExportResult
    {
        [DataMember]
        public List<ExportEntry> ExportDataEntrys { get;set;}
    }
}
