/*
 * Entity for a KUNDEN row with address, contact data and a nullable external hourly rate, holding
 * a collection of SAETZE rows.
 */
using System;
using System.Collections.Generic;

namespace XTModel
{
    public class KUNDEN
    {
        /// <summary>
        /// Starts SAETZE as an empty HashSet so new instances can collect rows without a null
        /// check.
        /// </summary>
        public KUNDEN()
        {
            this.SAETZE = new HashSet<SAETZE>();
        }
        public string NAME { get; set; }
        public int KUNDENID { get; set; }
        public string STRASSE { get; set; }
        public string PLZ { get; set; }
        public string POSTFACH { get; set; }
        public string ORT { get; set; }
        public string LIEFERANTENNUMMER { get; set; }
        public Nullable<decimal> STUNDENSATZEXTERN { get; set; }
        public string BEMERKUNG { get; set; }
        public string ANSPRECHPARTNER { get; set; }
        public string TELEFON { get; set; }
        public string FAX { get; set; }
        public string E_MAIL { get; set; }

        /// <summary>
        /// UpdateFrom38To39 adds SAETZE.CUSTOMERID with a foreign key to KUNDEN.KUNDENID, which is
        /// what links rows to this collection.
        /// </summary>
        public virtual ICollection<SAETZE> SAETZE { get; set; }
    }
}
