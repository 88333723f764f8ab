/*
 * Stores one work-plan period for an employee, the span from ValidFrom to ValidUntil with hours
 * for each weekday. GetWorkplan returns a collection of these, and SetWorkplan takes a sequence of
 * them for one employee.
 */
using System;
using System.Runtime.Serialization;
using DalteRen.TimePeriod;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class WorkplanData : ITimePeriod, ICloneable
    {
        [DataMember]
        public int AutoID { get; set; }
        [DataMember]
        public int EmployeeID { get; set; }
        [DataMember]
        public DateTime ValidFrom { get; set; }
        [DataMember]
        public DateTime ValidUntil { get; set; }
        [DataMember]
        public decimal HoursMon { get; set; }
        [DataMember]
        public decimal HoursTue { get; set; }
        [DataMember]
        public decimal HoursWed { get; set; }
        [DataMember]
        public decimal HoursThu { get; set; }
        [DataMember]
        public decimal HoursFri { get; set; }
        [DataMember]
        public decimal HoursSat { get; set; }
        [DataMember]
        public decimal HoursSun { get; set; }

        /// <summary>
        /// Returns a shallow copy in which every field is a value type, but it is typed as object,
        /// as ICloneable requires, so callers must cast, unlike HoursDayData.Clone.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
