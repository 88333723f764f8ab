/*
 * Entity holding a required DATUM with a separate optional UHRZEIT TimeSpan, a BEARBEITERID or
 * BEARBEITEREXTERN text, and KURZBESCHREIBUNG and MEMO text. TABELLENID and VATERID are plain
 * integers without navigation, so the row they refer to is resolved outside this class.
 */
using System;

namespace XTModel
{
    public class WORTPROT
    {
        public int TABELLENID { get; set; }
        public int VATERID { get; set; }
        public System.DateTime DATUM { get; set; }
        public int WORTPROTOKOLLID { get; set; }
        public Nullable<System.TimeSpan> UHRZEIT { get; set; }
        public string BEARBEITEREXTERN { get; set; }
        public Nullable<int> BEARBEITERID { get; set; }
        public Nullable<int> MITARBEITERID { get; set; }
        public string KURZBESCHREIBUNG { get; set; }
        public string MEMO { get; set; }
    }
}
