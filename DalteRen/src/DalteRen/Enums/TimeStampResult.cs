/*
 * Outcomes of a timestamp check: Valid through LocalOutDated are numbered 0 to 5, and the other
 * names reuse those numbers.
 */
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
        ChildChanged,
        LocalOutDated,
        // the names the core uses for the same results
        Ok = Valid, OK = Valid, Identical = Valid, Unchanged = Valid, NoUpdate = Valid, CanSave = Valid,
        /// <summary>
        /// Each alias has the same value as its target, so DeletedInDB == Deleted is true and a
        /// switch cannot tell them apart.
        /// </summary>
        DeletedInDB = Deleted, ParentChanged = Moved, ParentOutDated = Moved,
        StructureChanged = ChildChanged, DataChanged = Changed, NodeDataNewer = Changed
    }


}
