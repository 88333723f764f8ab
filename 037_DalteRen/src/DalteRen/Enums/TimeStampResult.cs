using System.Runtime.Serialization;

namespace DalteRen.Enums
{
    [DataContract]
    public enum TimeStampResult
    {
        Valid,
        Deleted,
        Moved,
        Changed,
        ChildChanged
    }


}
