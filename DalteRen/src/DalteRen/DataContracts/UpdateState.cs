/*
 * Data-contract enum of four update outcomes; each member carries EnumMember, so it serializes by
 * name.
 */
using System;
using System.Runtime.Serialization;
namespace DalteRen.DataContracts
{
    [DataContract]
    [Serializable]
    public enum UpdateState
    {
        [EnumMember]
        actual, [EnumMember] updateAvailable, [EnumMember] updateRequired, [EnumMember] connectionProblem
    }
}
