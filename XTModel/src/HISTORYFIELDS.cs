/*
 * Entity for one changed column of a HISTORY record: the COLUMNID plus old and new values as
 * strings.
 */
using System;

namespace XTModel
{
    public class HISTORYFIELDS
    {
        public int AUTOID { get; set; }
        public int HISTORYID { get; set; }
        public Nullable<int> COLUMNID { get; set; }
        public string OLDVALUE { get; set; }
        public string NEWVALUE { get; set; }

        public virtual HISTORY HISTORY { get; set; }
    }
}
