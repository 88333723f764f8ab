/*
 * Pairs an update state with an available version string for transfer as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
    [DataContract]
    [Serializable]
    public class UpdateResult
    {
        [DataMember]
        public string AvailableVersion { get; set; }

        [DataMember]
        public UpdateState State { get; set; }
    }
}
