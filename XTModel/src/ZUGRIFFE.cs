/*
 * Entity that ties a MITARBEITERID to a TABLEID, a FIELDID, an optional SPALTENID and a TYP
 * string. It has no navigation properties.
 */
using System;

namespace XTModel
{
    public class ZUGRIFFE
    {
        public int MITARBEITERID { get; set; }
        public int TABLEID { get; set; }
        public int FIELDID { get; set; }
        public int ZUGRIFFID { get; set; }
        public Nullable<short> SPALTENID { get; set; }
        public string TYP { get; set; }
    }
}
