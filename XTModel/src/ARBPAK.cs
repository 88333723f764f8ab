/*
 * Entity for an ARBPAK node that carries scheduling, hour and cost figures and links to related
 * rows through virtual navigation properties. Childs and Parent are both typed ARBPAK, so a node
 * can reach other nodes of the same table above and below it. Hour and cost figures are nullable,
 * so a missing value stays null rather than reading as zero. The GROUPS and MITARBEI collections
 * pair with collections on the other side; the join tables GROUPS_NODES and GROUPS_EMPLOYEES come
 * from the schema update steps.
 */
using System;
using System.Collections.Generic;

namespace XTModel
{
    public class ARBPAK
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so code can add to a freshly created node
        /// without a null check; loaded entities get their collections from Entity Framework.
        /// </summary>
        public ARBPAK()
        {
            this.Childs = new HashSet<ARBPAK>();
            this.ARBSIT = new HashSet<ARBSIT>();
            this.COSTS = new HashSet<COSTS>();
            this.SAETZE = new HashSet<SAETZE>();
            this.MITARBEI = new HashSet<MITARBEI>();
            this.GROUPS = new HashSet<GROUPS>();
        }

        public Nullable<int> VATERID { get; set; }
        public string NAME { get; set; }
        public string AKTUELL { get; set; }
        public int ARBEITSPAKETID { get; set; }
        public Nullable<System.DateTime> TERMIN { get; set; }
        public Nullable<System.DateTime> STARTDAT { get; set; }
        public string KURZBESCHREIBUNG { get; set; }
        public Nullable<decimal> SOLLSTUNDEN { get; set; }
        public Nullable<decimal> ISTSTUNDEN { get; set; }
        public string ANSPRECHPARTNER { get; set; }
        public Nullable<short> PRIORITAET { get; set; }
        public string AUFTRAGSNUMMER { get; set; }
        public string CREDITLOCK { get; set; }
        public Nullable<short> FORTSCHRITT { get; set; }
        public string DEBITLOCK { get; set; }

        public Nullable<int> CUSTOMERID { get; set; }
        public Nullable<System.DateTime> STRUCTIMESTAMP { get; set; }

        public Nullable<System.DateTime> DATATIMESTAMP { get; set; }
        public Nullable<decimal> OFFEREDHOURS { get; set; }
        public string PRIVATE { get; set; }
        public Nullable<decimal> CALCHOURS { get; set; }


        public Nullable<short> BILLTYPE { get; set; }
        public Nullable<decimal> PREPAREDHOURS { get; set; }
        public Nullable<decimal> BILLEDHOURS { get; set; }

        public string BILLED { get; set; }

        public Nullable<short> VISIBILITY { get; set; }
        public Nullable<short> NODESTATE { get; set; }

        public Nullable<decimal> NETCOST { get; set; }

        public Nullable<decimal> GROSSCOST { get; set; }

        public Nullable<decimal> DEBITCOST { get; set; }

        public Nullable<decimal> CALCULATEDCOST { get; set; }

        public Nullable<decimal> OFFEREDCOST { get; set; }

        public Nullable<short> COSTBILLTYPE { get; set; }

        public string COSTDEBITLOCK { get; set; }

        public string COSTCREDITLOCK { get; set; }

        public Nullable<decimal> PREPAREDCOST { get; set; }

        public Nullable<decimal> BILLEDCOST { get; set; }

        public Nullable<int> RESPONSIBLE { get; set; }

        /// <summary>
        /// Childs and Parent both reference ARBPAK itself; a null Parent simply means no related
        /// node is set.
        /// </summary>
        public virtual ICollection<ARBPAK> Childs { get; set; }
        public virtual ARBPAK Parent { get; set; }
        public virtual ICollection<ARBSIT> ARBSIT { get; set; }
        public virtual ICollection<COSTS> COSTS { get; set; }
        public virtual ICollection<SAETZE> SAETZE { get; set; }
        /// <summary>
        /// GROUPS, in turn, holds an ARBPAK collection, and GROUPS_NODES links GROUPID to
        /// ARBPAK.ARBEITSPAKETID through foreign keys.
        /// </summary>
        public virtual ICollection<MITARBEI> MITARBEI { get; set; }
        /// <summary>
        /// Single reference, not a collection; ARBPAKDetails holds an ARBPAK reference back and the
        /// same ARBEITSPAKETID key name.
        /// </summary>
        public virtual ARBPAKDetails ARBPAKDetails { get; set; }
        public virtual ICollection<GROUPS> GROUPS { get; set; }
    }

}
