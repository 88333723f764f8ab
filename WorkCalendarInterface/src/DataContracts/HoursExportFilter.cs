/*
 * Selects what ExportHours and CalculateHours work on: lists of employee and group IDs, a period
 * and an XSL file path. The constructor starts both lists empty, but DataContractSerializer does
 * not run constructors, so a received filter that omits them has null lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class HoursExportFilter
    {
        protected DateTime _periodFrom;
        protected DateTime _periodTo;

        public HoursExportFilter()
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
        public string XslFilePath { get;set; }

        [DataMember]
        public List<int> GroupIDs { get; set; }

    }
}
