using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a customer
  /// </summary>
  [DataContract]
  [Serializable]
  public class CustomerData
  {
    /// <summary>
    /// autoid in database
    /// </summary>
    [DataMember]
    public int AutoID { get; set; } = 0;
    /// <summary>
    /// customer name / title
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Name")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidName")]
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// street name with housenumber
    /// </summary>
    [DataMember]
    public string Street { get; set; }
    /// <summary>
    /// postal code
    /// </summary>
    [DataMember]
    public string PostalCode { get; set; }
    /// <summary>
    /// postBox
    /// </summary>
    [DataMember]
    public string PostBox { get; set; }
    /// <summary>
    /// place
    /// </summary>
    [DataMember]
    public string Place { get; set; }
    /// <summary>
    /// supplier id
    /// </summary>
    [DataMember]
    public string SupplierID { get; set; }
    /// <summary>
    /// phone
    /// </summary>
    [DataMember]
    public string Phone { get; set; }
    /// <summary>
    /// fax number
    /// </summary>
    [DataMember]
    public string Fax { get; set; }
    /// <summary>
    /// email address
    /// </summary>
    [DataMember]
    public string Mail { get; set; }
    /// <summary>
    /// memo
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Memo")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'$=^""\[\]\x20-\x7F\t\r\n\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidMemo")]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    public string Memo { get; set; } = string.Empty;
    /// <summary>
    /// external wage for use by customer or external employees
    /// </summary>
    [DataMember]
    public decimal ExternalWage { get; set; }

    /// <summary>
    /// returns a cloned customer
    /// </summary>
    /// <returns></returns>
    public CustomerData Clone()
    {
      // Title and Memo start as empty strings from their initializers; the copy then overwrites
      // them, so a null in the source stays null in the clone.
      CustomerData ret = new CustomerData();
      InterfaceTools.CloneForType(this, ret);

      // Only scalar and string members exist here, so the copied instance is independent of the
      // original.
      return ret;
    }
  }
}
