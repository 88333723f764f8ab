/*
 * Pairs an employee ID with a byte array; ExportResult carries a list of these entries.
 */
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    public class ExportEntry
    {
        [DataMember]
        public int EmployeeID { get; set; }
        [DataMember]
        public byte[] Data { get; set; }
    }
}
