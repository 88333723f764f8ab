/*
 * Entity for one STUNDEN row per DATUM and MITARBEITERID, both required, with nullable hour
 * figures. It has no navigation property, so the employee is matched by MITARBEITERID.
 */
using System;

namespace XTModel
{
    public class STUNDEN
    {
        public System.DateTime DATUM { get; set; }
        public int MITARBEITERID { get; set; }
        public int AUTOID { get; set; }
        public Nullable<decimal> SOLLSTUNDEN { get; set; }
        public Nullable<decimal> URLAUBSTUNDEN { get; set; }
        public Nullable<decimal> KRANKSTUNDEN { get; set; }
        public Nullable<decimal> SONDERSTUNDEN { get; set; }
        public string BEMERKUNG { get; set; }
        public Nullable<decimal> STUNDENKONTO { get; set; }
    }
}
