/*
 * Describes a date range for one employee, with a remark and a flag for a half last day. The same
 * type is passed to the vacation calls and to the illness calls.
 */
using System;
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class VacationData
    {
        [DataMember]
        public int EmployeeID { get; set; }
        [DataMember]
        public DateTime Start { get; set; }
        [DataMember]
        public DateTime End { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public bool LastDayHalf { get; set; }

        /// <summary>
        /// Builds a one-line text of all fields; the dates use ToShortDateString and so follow the
        /// current culture, and a null Remark prints as nothing.
        /// </summary>
        public override string ToString()
        {
            return 
                "EmpID: " + EmployeeID.ToString() +
                "; Start: " + Start.ToShortDateString() +
                "; End: " + End.ToShortDateString() +
                "; LastDayHalf: " + LastDayHalf.ToString() +
                "; Remark: " + Remark;
        }
    }
}
