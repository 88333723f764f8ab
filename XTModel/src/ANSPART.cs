/*
 * Plain contact entity with name, department and phone fields; FIRMAID is a nullable plain value
 * with no navigation property, so no related row is loaded through it.
 */
using System;

namespace XTModel
{
    public class ANSPART
    {
        public string NACHNAME { get; set; }
        public string VORNAME { get; set; }
        public int ANSPRECHPARTNERID { get; set; }
        public string ABTEILUNG { get; set; }
        public string TELEFON { get; set; }
        public string FAX { get; set; }
        public string E_MAIL { get; set; }
        public string HANDY { get; set; }
        public Nullable<int> FIRMAID { get; set; }
        public string REMARK { get; set; }
    }
}
