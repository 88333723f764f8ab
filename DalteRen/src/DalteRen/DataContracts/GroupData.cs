using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a user group
  /// </summary>
  [DataContract]
  [Serializable]
  public class GroupData
  {
    /// <summary>
    /// autoid in database
    /// </summary>
    [DataMember]
    public int AutoID { get; set; }
    /// <summary>
    /// group name
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Name")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidName")]
    public string Name { get; set; }
    /// <summary>
    /// endcoded description
    /// </summary>
    [DataMember]
    public string Description { get; set; }
    /// <summary>
    /// menberships
    /// </summary>
    [DataMember]
    public IEnumerable<int> EmployeeIDs { get; set; }
    /// <summary>
    /// memo
    /// </summary>
    [DataMember]
    public string Memo { get; set; }

    /// <summary>
    /// Clones a group
    /// </summary>
    /// <returns></returns>
    public GroupData Clone()
    {
      // CloneForType copies the EmployeeIDs reference, so it is replaced below to avoid sharing
      // the membership list.
      GroupData ret = new GroupData();
      InterfaceTools.CloneForType(this, ret);
      // A null membership list stays null in the clone; a non-null one becomes a separate
      // List<int> holding the same IDs.
      ret.EmployeeIDs = (EmployeeIDs == null) ? null : new List<int>(EmployeeIDs);
      return ret;
    }

  }
}
