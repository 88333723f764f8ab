/*
 * Entity holding a date, a nullable hour count and two texts, with a virtual MITARBEI navigation
 * property that Entity Framework can lazy-load.
 */
using System;

namespace XTModel
{
    public class ABZUEGE
    {
        public int AUTOID { get; set; }
        public int MITARBEITERID { get; set; }
        public System.DateTime DATUM { get; set; }
        public Nullable<decimal> STUNDEN { get; set; }
        public string KURZTEXT { get; set; }
        public string MEMO { get; set; }
        public virtual MITARBEI MITARBEI { get; set; }
    }
}
