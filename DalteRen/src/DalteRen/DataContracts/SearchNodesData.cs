using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
    /// <summary>
    /// Search request for nodes. Nothing here validates it, so SearchText may arrive null or empty.
    /// </summary>
    [DataContract]
    public class SearchNodesData
    {
        /// <summary>
        /// The search text. May be anything
        /// </summary>
        [DataMember]
        public string SearchText { get; set; }

        /// <summary>
        /// Connect multiple search tokens with OR for ranking?
        /// </summary>
        [DataMember]
        public bool ConnectOr { get; set; }

        /// <summary>
        /// Connect multiple search tokens with AND for matching?
        /// </summary>
        [DataMember]
        public bool ConnectAnd { get; set; }

        /// <summary>
        /// Only case sensitive hits?
        /// </summary>
        [DataMember]
        public bool CaseSensitive { get; set; }

        /// <summary>
        /// Limit search results to N hits (&lt;=0 - no limit)
        /// </summary>
        [DataMember]
        public int MaxResults { get; set; }

        [DataMember]
        public bool ExplicitSearch { get; set; }

        [DataMember]
        public int? ParentID { get; set; }

    }
}
