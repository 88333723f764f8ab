using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using DalteRen.DataContracts;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for an employee
  /// </summary>
  [DataContract]
  [Serializable]
  public class EmployeeData
  {
    /// <summary>
    /// autoid in database
    /// </summary>
    [DataMember]
    public int AutoID { get; set; }
    /// <summary>
    /// login
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Login")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string Login { get; set; }
    /// <summary>
    /// initial
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Initial")]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string Initial { get; set; } = string.Empty;
    /// <summary>
    /// last name
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_SurName")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string SurName { get; set; } = string.Empty;
    /// <summary>
    /// first name
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_PreName")]
    [Required(ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!_/, '§&(){}#+<>:;.*|€%^$=""\[\]]+$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string FirstName { get; set; } = string.Empty;
    /// <summary>
    /// department
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Department")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'^$=""\[\]\x20-\x7F\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    public string Department { get; set; } = string.Empty;
    /// <summary>
    /// remark
    /// </summary>
    [DataMember]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Remark")]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'$=^""\[\]\x20-\x7F\t\r\n\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidMemo")]
    public string Remark { get; set; } = string.Empty;
    /// <summary>
    /// contact info (private)
    /// </summary>
    [DataMember]
    public ContactInfo ContactPrivate { get; set; }
    /// <summary>
    /// contact info (business)
    /// </summary>
    [DataMember]
    public ContactInfo ContactBusiness { get; set; }
    /// <summary>
    /// wage (internal unit)
    /// </summary>
    [DataMember]
    public decimal WageIntern { get; set; }
    /// <summary>
    /// hours/day
    /// </summary>
    [DataMember]
    public decimal HoursPerDay { get; set; }
    /// <summary>
    /// number of vacations days per year
    /// </summary>
    [DataMember]
    public decimal VacationDaysPA { get; set; }
    /// <summary>
    /// vacation days left
    /// </summary>
    [DataMember]
    public decimal VacationDaysLeft { get; set; }
    /// <summary>
    /// hours for overtime
    /// </summary>
    [DataMember]
    public decimal OvertimeAccount { get; set; }
    /// <summary>
    /// date of overtime
    /// </summary>
    [DataMember]
    public DateTime? OvertimeDate { get; set; }
    /// <summary>
    /// last login
    /// </summary>
    [DataMember]
    public DateTime? LastLogin { get; set; }
    /// <summary>
    /// employee is archived
    /// </summary>
    [DataMember]
    public bool Archive { get; set; }
    /// <summary>
    /// number of booking days visible in booking dialog
    /// </summary>
    [DataMember]
    public int BookingDays { get; set; }
    /// <summary>
    /// employee is always logged in using timeaxx password
    /// so not changeable in timeaxx for windows
    /// </summary>
    [DataMember]
    public bool AlwaysUseXTPassword { get; set; }
    /// <summary>
    /// supplier number
    /// </summary>
    [DataMember]
    [Required(AllowEmptyStrings = true, ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_FieldRequired")]
    [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_SupplierNr")]
    [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'^$=""\[\]\x20-\x7F\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidField")]
    public string SupplierNumber { get; set; } = string.Empty;
    /// <summary>
    /// array of group ids
    /// </summary>
    [DataMember]
    public IEnumerable<int> GroupIDs { get; set; } = new List<int>();

    /// <summary>
    /// Constructor (private and business contact are initialized)
    /// </summary>
    public EmployeeData()
    {
      // Both contacts are created here because Clone dereferences them without a null check;
      // setting either to null makes Clone throw.
      ContactBusiness = new ContactInfo();
      ContactPrivate = new ContactInfo();
    }

    /// <summary>
    /// DisplayName (Login + SurName + Firstname)
    /// </summary>
    public string DisplayName
    {
      get
      {
        // With a null SurName or FirstName this still produces text, for example login "abc" with
        // surname "Doe" and no first name gives "abc (Doe, )".
        return Login + " (" + SurName + ", " + FirstName + ")";
      }
    }

    /// <summary>
    /// Birth date
    /// </summary>
    [DataMember]
    public DateTime? BirthDate { get; set; }

    /// <summary>
    /// Clones employeedata
    /// </summary>
    /// <returns></returns>
    public EmployeeData Clone()
    {
      // The constructor already builds fresh contacts, but CloneForType may copy the source
      // references over them, so they are cloned again below.
      EmployeeData ret = new EmployeeData();
      InterfaceTools.CloneForType(this, ret);
      // GroupIDs is copied into a new list so that changing the clone's groups never alters the
      // original; null is kept as null rather than turned into an empty list.
      ret.GroupIDs = (GroupIDs == null) ? null : new List<int>(GroupIDs);
      // Each contact is cloned separately so that editing an address on the copy does not change
      // the original employee.
      ret.ContactPrivate = ContactPrivate.Clone();
      ret.ContactBusiness = ContactBusiness.Clone();
      return ret;
    }
  }

}
