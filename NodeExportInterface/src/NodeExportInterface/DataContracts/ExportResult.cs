/*
 * Carries an export's output as a byte array inside a serializable data contract.
 */
using System.Runtime.Serialization;

namespace NodeExportInterface.DataContracts
{
    [DataContract]
    public class ExportResult
    {
        [DataMember]
        public byte[] ExportData { get; set; }
    }
}
