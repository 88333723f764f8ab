/*
 * Entity for one cost booking with a required NODEID and BOOKDATE, nullable net and gross amounts
 * and ten user text fields. Virtual references lead to the ARBPAK node, the COSTCATEGORIES row and
 * the MITARBEI row. EMPLOYEEID, RESPONSIBLE and CATEGORYID are nullable, so a booking may lack
 * them.
 */
using System;

namespace XTModel
{
    public class COSTS
    {
        /// <summary>
        /// UpdateFrom40To41 makes AUTOID alone the primary key of the COSTS table.
        /// </summary>
        public int AUTOID { get; set; }
        public int NODEID { get; set; }
        public int? EMPLOYEEID { get; set; }
        public int? RESPONSIBLE { get; set; }
        public DateTime BOOKDATE { get; set; }
        public int? CATEGORYID { get; set; }
        public decimal? NETCOST { get; set; }
        public decimal? GROSSCOST { get; set; }
        public string DESCRIPTION { get; set; }
        public string MEMO { get; set; }

        public string USERTEXT1 { get; set; }
        public string USERTEXT2 { get; set; }
        public string USERTEXT3 { get; set; }
        public string USERTEXT4 { get; set; }
        public string USERTEXT5 { get; set; }
        public string USERTEXT6 { get; set; }
        public string USERTEXT7 { get; set; }
        public string USERTEXT8 { get; set; }
        public string USERTEXT9 { get; set; }
        public string USERTEXT10 { get; set; }

        public virtual ARBPAK ARBPAK { get; set; }
        public virtual COSTCATEGORIES COSTCATEGORIES { get; set; }
        public virtual MITARBEI MITARBEI { get; set; }
    }
}
