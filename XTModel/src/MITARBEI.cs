/*
 * Entity for one MITARBEI row: scalar columns plus six navigation collections to related ABZUEGE,
 * ARBSIT, COSTS, ARBPAK, SAETZE and GROUPS rows. The constructor sets each collection to an empty
 * HashSet, so callers can add related entities or enumerate without null checks. Because Entities
 * disables lazy loading, an empty collection here can mean either no related rows or rows that
 * were not included in the query.
 */
using System;
using System.Collections.Generic;

namespace XTModel
{
    public class MITARBEI
    {
        public MITARBEI()
        {
            this.ABZUEGE = new HashSet<ABZUEGE>();
            this.ARBSIT = new HashSet<ARBSIT>();
            this.COSTS = new HashSet<COSTS>();
            this.ARBPAK = new HashSet<ARBPAK>();
            this.SAETZE = new HashSet<SAETZE>();
            this.GROUPS = new HashSet<GROUPS>();
        }
    
        /// <summary>
        /// SAETZE, STUNDEN, WORTPROT and ZUGRIFFE hold this value in their own MITARBEITERID
        /// properties. Only SAETZE also navigates back through its MITARBEI property.
        /// </summary>
        public int MITARBEITERID { get; set; }
        public string NAME { get; set; }
        public string NACHNAME { get; set; }
        public string VORNAME { get; set; }
        public string STRASSE { get; set; }
        public string PLZ { get; set; }
        public string ORT { get; set; }
        public string TELEFON { get; set; }
        public string TELEFONPRIVAT { get; set; }
        public string FAX { get; set; }
        public string FAXPRIVAT { get; set; }
        public string E_MAIL { get; set; }
        public string HANDY { get; set; }
        /// <summary>
        /// This value is nullable here, while SAETZE stores its STUNDENSATZINTERN as a non-nullable
        /// decimal.
        /// </summary>
        public Nullable<decimal> STUNDENSATZINTERN { get; set; }
        public string PASSWORT { get; set; }
        public Nullable<int> AKTUELL { get; set; }
        public Nullable<System.DateTime> LOGINTAG { get; set; }
        public string CHECKLOGS { get; set; }
        public Nullable<decimal> ARBEITSZEIT { get; set; }
        public Nullable<decimal> URLAUBSTAGE_PA { get; set; }
        public Nullable<decimal> URLAUBSKONTO { get; set; }
        public Nullable<System.DateTime> GEBURTSDATUM { get; set; }
        public Nullable<decimal> STUNDENKONTO { get; set; }
        public Nullable<System.DateTime> KONTODATUM { get; set; }
        public string ARCHIVE { get; set; }
        public Nullable<int> BOOKINGDAYS { get; set; }
        public string DEPARTMENT { get; set; }
        public string REMARK { get; set; }
        public string E_MAIL_BUSINESS { get; set; }
        public string XMLSETTINGS { get; set; }
        public string INITIAL { get; set; }
        public string SUPPLIERNUMBER { get; set; }
        public string ALWAYSUSEXTPASSWORD { get; set; }
    
        /// <summary>
        /// These are virtual but never loaded on access, because the context turns lazy loading
        /// off.
        /// </summary>
        public virtual ICollection<ABZUEGE> ABZUEGE { get; set; }
        public virtual ICollection<ARBSIT> ARBSIT { get; set; }
        public virtual ICollection<COSTS> COSTS { get; set; }
        public virtual ICollection<ARBPAK> ARBPAK { get; set; }
        public virtual ICollection<SAETZE> SAETZE { get; set; }
        public virtual ICollection<GROUPS> GROUPS { get; set; }
    }
}
