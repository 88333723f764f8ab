/*
 * Entity holding a STUNDENSATZINTERN and STUNDENSATZEXTERN pair with an optional VALIDFROM and
 * VALIDUNTIL window. It optionally points to an employee and a customer by id and also navigates
 * to ARBPAK, MITARBEI and KUNDEN.
 */
using System;

namespace XTModel
{
    public class SAETZE
    {
        public short SOURCETABLE { get; set; }
        public Nullable<int> SOURCEID { get; set; }
        public Nullable<int> MITARBEITERID { get; set; }
        public decimal STUNDENSATZINTERN { get; set; }
        public decimal STUNDENSATZEXTERN { get; set; }
        public Nullable<System.DateTime> VALIDFROM { get; set; }
        public Nullable<System.DateTime> VALIDUNTIL { get; set; }
        public int AUTOID { get; set; }
        public Nullable<int> CUSTOMERID { get; set; }

        public virtual ARBPAK ARBPAK { get; set; }
        public virtual MITARBEI MITARBEI { get; set; }
        public virtual KUNDEN KUNDEN { get; set; }
    }
}
