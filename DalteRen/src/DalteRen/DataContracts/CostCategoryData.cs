using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a SessionCost category data
  /// </summary>
  [DataContract]
  [Serializable]
  public class CostCategoryData : System.ComponentModel.DataAnnotations.IValidatableObject
  {
    /// <summary>
    /// autoid in database
    /// </summary>
    [DataMember]
    public int AutoID { get; set; }
    /// <summary>
    /// category name
    /// </summary>
    [DataMember]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    public string Name { get; set; }
    /// <summary>
    /// offset
    /// </summary>
    [DataMember]
    public decimal Offset { get; set; }
    /// <summary>
    /// category description
    /// </summary>
    [DataMember]
    public string Description { get; set; }
    /// <summary>
    /// category memo
    /// </summary>
    [DataMember]
    public string Memo { get; set; }

    /// <summary>
    /// ValidatableObject Implementation
    /// </summary>
    /// <param name="validationContext"></param>
    /// <returns></returns>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
      // Only the free-text fields are checked here; the Required attribute on Name is handled by
      // the attribute-driven validator, not by this method.
      List<ValidationResult> errors = new List<ValidationResult>();

      // The message lists the offending characters so the user can see what to remove; it is keyed
      // to the localized Description caption as member name.
      if (!InterfaceTools.IsDescriptionValid(Description))
        errors.Add(new ValidationResult(CommonStrings.Strings.Caption_Description + ": " +
        CommonStrings.Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidDescriptionChars(Description) + ")",
          new[] { CommonStrings.Strings.Caption_Description }));

      // Memo is checked separately because memo text is allowed line breaks and tabs that a
      // description is not.
      if (!InterfaceTools.IsMemoValid(Memo))
        errors.Add(new ValidationResult(CommonStrings.Strings.Caption_Memo + ": " +
        CommonStrings.Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidMemoChars(Memo) + ")",
          new[] { CommonStrings.Strings.Caption_Memo }));

      // An empty list means the object passed; callers should not expect null.
      return errors;
    }

    /// <summary>
    /// returns a clone
    /// </summary>
    /// <returns></returns>
    public CostCategoryData Clone()
    {
      // CloneForType copies into a freshly constructed instance, so any property initializers run
      // before the copy and are then overwritten.
      CostCategoryData ret = new CostCategoryData();
      InterfaceTools.CloneForType(this, ret);

      return ret;
    }

  }
}
