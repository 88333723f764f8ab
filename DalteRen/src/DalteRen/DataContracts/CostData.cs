using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a SessionCost, manually created
  /// </summary>
  [DataContract]
  [Serializable]
  public class CostData : System.ComponentModel.DataAnnotations.IValidatableObject
  {
    /// <summary>
    /// autoid in database 
    /// </summary>
    [DataMember]
    public int AutoID { get; set; }
    /// <summary>
    /// date of session
    /// </summary>
    [DataMember]
    [Required]
    public DateTime Date { get; set; }
    /// <summary>
    /// session cost
    /// </summary>
    [DataMember]
    public decimal NetCost { get; set; }
    /// <summary>
    /// gross cost (net+offset)
    /// </summary>
    [DataMember]
    public decimal GrossCost { get; set; }
    /// <summary>
    /// category id
    /// </summary>
    [DataMember]
    [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_CategoryRequired")]
    public int CategoryID { get; set; }
    /// <summary>
    /// category data
    /// </summary>
    [DataMember]
    public CostCategoryData Category { get; set; }
    /// <summary>
    /// employee id
    /// </summary>
    [DataMember]
    public int EmployeeID { get; set; }
    /// <summary>
    /// employee data
    /// </summary>
    [DataMember]
    public EmployeeData EmployeeData { get; set; }
    /// <summary>
    /// responsible id
    /// </summary>
    [DataMember]
    public int ResponsibleID { get; set; }
    /// <summary>
    /// responsible data
    /// </summary>
    [DataMember]
    public EmployeeData ResponsibleData { get; set; }
    /// <summary>
    /// reason why the cost cannot be edited
    /// </summary>
    [DataMember]
    public string CannotEditReason { get; set; }
    /// <summary>
    /// target package
    /// </summary>
    [DataMember]
    public int PackageID { get; set; }
    /// <summary>
    /// packages path
    /// </summary>
    [DataMember]
    public string PackagePath { get; set; }
    /// <summary>
    /// progress in %
    /// </summary>
    [DataMember]
    public short PackageProgress { get; set; }
    /// <summary>
    /// description
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Description")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'^$=""\[\]\x20-\x7F\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// memo
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Memo")]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'$=^""\[\]\x20-\x7F\t\r\n\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string Memo { get; set; } = string.Empty;

    /// <summary>
    /// returns a clone
    /// </summary>
    /// <returns></returns>
    public CostData Clone()
    {
      // Category, EmployeeData and ResponsibleData are reference members; this clone does not
      // deep-copy them explicitly, unlike EmployeeData.Clone which rebuilds its nested objects.
      CostData ret = new CostData();
      InterfaceTools.CloneForType(this, ret);

      return ret;
    }

    

    /// <summary>
    /// ValidatableObject Implementation
    /// </summary>
    /// <param name="validationContext"></param>
    /// <returns></returns>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
      // These checks add to the attribute rules: CategoryID must be at least 1 through its Range
      // attribute, while EmployeeID only has to be non-negative here, so 0 passes.
      List<ValidationResult> errors = new List<ValidationResult>();


      // A negative EmployeeID is rejected with a message that names no member, so it shows as an
      // object-level error.
      if (EmployeeID < 0)
        errors.Add(new ValidationResult(CommonStrings.Strings.Error_InvalidEmployee));

      // Description is also constrained by its RegularExpression attribute; this check adds the
      // list of offending characters to the message.
      if (!InterfaceTools.IsDescriptionValid(Description))
        errors.Add(new ValidationResult(CommonStrings.Strings.Caption_Description + ": " +
        CommonStrings.Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidDescriptionChars(Description) + ")",
          new[] { CommonStrings.Strings.Caption_Description }));

      // Memo may legitimately be empty (AllowEmptyStrings), so only its characters are checked,
      // not its presence.
      if (!InterfaceTools.IsMemoValid(Memo))
        errors.Add(new ValidationResult(CommonStrings.Strings.Caption_Memo + ": " +
        CommonStrings.Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidMemoChars(Memo) + ")",
          new[] { CommonStrings.Strings.Caption_Memo }));

      // Returning the list, even when empty, lets the validator merge these results with the
      // attribute failures.
      return errors;
    }
  }
}
