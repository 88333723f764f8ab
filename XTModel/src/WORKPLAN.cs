/*
 * Entity holding per-weekday hour values for an optional EMPLOYEEID, with nullable validity dates.
 * It has no navigation property.
 */
using System;

namespace XTModel
{
    public class WORKPLAN
    {
        public int AUTOID { get; set; }
        public Nullable<int> EMPLOYEEID { get; set; }
        public Nullable<System.DateTime> VALIDFROM { get; set; }
        public Nullable<System.DateTime> VALIDTO { get; set; }
        public Nullable<System.DateTime> REPLACEDAT { get; set; }
        /// <summary>
        /// There is one nullable decimal for each day from Monday to Sunday, so an unset day stays
        /// distinguishable from zero hours.
        /// </summary>
        public Nullable<decimal> HOURSMON { get; set; }
        public Nullable<decimal> HOURSTUE { get; set; }
        public Nullable<decimal> HOURSWED { get; set; }
        public Nullable<decimal> HOURSTHU { get; set; }
        public Nullable<decimal> HOURSFRI { get; set; }
        public Nullable<decimal> HOURSSAT { get; set; }
        public Nullable<decimal> HOURSSUN { get; set; }
    }
}
