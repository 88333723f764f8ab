/*
 * Entity for a cost category with a nullable OFFSET and the COSTS that point to it.
 */
using System.Collections.Generic;

namespace XTModel
{
    public class COSTCATEGORIES
    {
        /// <summary>
        /// Starts COSTS as an empty HashSet so new instances can collect costs without a null
        /// check.
        /// </summary>
        public COSTCATEGORIES()
        {
            this.COSTS = new HashSet<COSTS>();
        }
        public int AUTOID { get; set; }
        public string NAME { get; set; }
        public decimal? OFFSET { get; set; }
        public string DESCRIPTION { get; set; }
        public string MEMO { get; set; }
        public virtual ICollection<COSTS> COSTS { get; set; }
    }
}
