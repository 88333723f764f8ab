/*
 * Carries a node's two string fields; DataContractSerializer writes only members marked
 * DataMember.
 */
namespace BelriLio.DataContracts
{
    [System.Runtime.Serialization.DataContract()]
    public class NodeFields
    {
        [System.Runtime.Serialization.DataMember()]
        public string ArticleNr { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string AdditionalInfo { get; set; }

    }
}
