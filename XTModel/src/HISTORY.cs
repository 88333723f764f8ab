/*
 * Entity for one change record that names the affected row by TABLEID and DATAID plus an
 * EMPLOYEEID and ACTIONID, with HISTORYFIELDS holding old and new values per column.
 */
using System;
using System.Collections.Generic;

namespace XTModel
{
    public class HISTORY
    {
        /// <summary>
        /// Starts HISTORYFIELDS as an empty HashSet so new records can collect field changes
        /// without a null check.
        /// </summary>
        public HISTORY()
        {
            this.HISTORYFIELDS = new HashSet<HISTORYFIELDS>();
        }

        public int AUTOID { get; set; }
        public int TABLEID { get; set; }
        public int DATAID { get; set; }
        public int EMPLOYEEID { get; set; }
        public int ACTIONID { get; set; }
        public Nullable<int> CONNECTEDTABLE { get; set; }
        public Nullable<int> CONNECTEDID { get; set; }
        public Nullable<System.DateTime> PERFORMTIME { get; set; }
        public string REMARK { get; set; }

        public virtual ICollection<HISTORYFIELDS> HISTORYFIELDS { get; set; }
    }
}
