using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a LoadPathResult
  /// </summary>
  [DataContract]
  [Serializable]
  public class LoadPathResultData
  {
    /// <summary>
    /// list of loaded nodes / package
    /// </summary>
    [DataMember]
    public ICollection<PackageData> Nodes { get; set; } = Array.Empty<PackageData>();
    /// <summary>
    /// listdata (keymappings, ...)
    /// </summary>
    [DataMember]
    public PackageLists ListData { get; set; }
    /// <summary>
    /// id of leaf inside path
    /// </summary>
    [DataMember]
    public int LeafID { get; set; }
    /// <summary>
    /// load path was successful
    /// </summary>
    [DataMember]
    public bool Success { get; set; }
  }
}
