using System;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for favourite nodes treeview layouts
  /// </summary>
  [DataContract]
  [Serializable]
  public class FavouriteNodeData
  {
    /// <summary>
    /// package data
    /// </summary>
    [DataMember]
    public PackageData Node { get; set; }
    /// <summary>
    /// is a child / leaf favourised
    /// </summary>
    [DataMember]
    public bool IsChildFavourite { get; set; }
    /// <summary>
    /// is package favourised
    /// </summary>
    [DataMember]
    public bool IsFavourite { get; set; }
    /// <summary>
    /// is parent package favourised
    /// </summary>
    [DataMember]
    public bool IsParentFavourite { get; set; }
  }
}
