/*
 * Entity for a group that holds collections of MITARBEI and ARBPAK rows; the GROUPS_EMPLOYEES and
 * GROUPS_NODES tables link them.
 */
using System.Collections.Generic;

namespace XTModel
{
    public class GROUPS
    {
        /// <summary>
        /// Starts both collections empty so new groups can take members without a null check.
        /// </summary>
        public GROUPS()
        {
            this.MITARBEI = new HashSet<MITARBEI>();
            this.ARBPAK = new HashSet<ARBPAK>();
        }
        public int AUTOID { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public string MEMO { get; set; }
        public virtual ICollection<MITARBEI> MITARBEI { get; set; }
        public virtual ICollection<ARBPAK> ARBPAK { get; set; }
    }
}
