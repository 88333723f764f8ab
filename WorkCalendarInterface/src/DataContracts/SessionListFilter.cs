/*
 * Has the same members and construction as HoursExportFilter but is a separate type with no shared
 * base, used by SessionList, so a change to one is not picked up by the other. Deserialization
 * skips the constructor, so lists missing from a message arrive as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class SessionListFilter
    {
        protected DateTime _periodFrom;
        protected DateTime _periodTo;

        public SessionListFilter()
        {
            EmpIDs = new List<int>();
            GroupIDs = new List<int>();
        }

        [DataMember]
        public List<int> EmpIDs { get; set; }

        [DataMember]
        public virtual DateTime PeriodFrom
        {
            get { return _periodFrom; }
            set
            {
                _periodFrom = value;
            }
        }

        [DataMember]
        public virtual DateTime PeriodTo
        {
            get { return _periodTo; }
            set
            {
                _periodTo = value;
            }
        }

        [DataMember]
        public string XslFilePath { get; set; }

        [DataMember]
        public List<int> GroupIDs { get; set; }

    }
}
