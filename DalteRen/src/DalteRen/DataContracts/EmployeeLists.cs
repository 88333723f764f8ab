using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for all employee-related lists
  /// </summary>
  [DataContract]
  [Serializable]
  public class EmployeeLists
  {
    /// <summary>
    /// Constructor - initializes lists
    /// </summary>
    public EmployeeLists()
    {
      // All three members start non-null, which Clone relies on; a null Groups or Wages set later
      // makes Clone throw.
      Employee = new EmployeeData();
      Wages = new List<WageData>();
      Groups = new List<GroupData>();
    }

    /// <summary>
    /// employee data
    /// </summary>
    [DataMember]
    public EmployeeData Employee { get; set; }
    /// <summary>
    /// employee wages
    /// </summary>
    [DataMember]
    public ICollection<WageData> Wages { get; set; }
    /// <summary>
    /// employee groups
    /// </summary>
    [DataMember]
    public ICollection<GroupData> Groups { get; set; }

    /// <summary>
    /// Clones a list of employees
    /// </summary>
    /// <returns></returns>
    public EmployeeLists Clone()
    {
      // The constructor's defaults are replaced at once by deep copies of each member.
      var ret = new EmployeeLists();
      ret.Employee = Employee.Clone();
      // Each group is cloned one by one, so membership ID lists are not shared with the source.
      ret.Groups = Groups.Select(gr => gr.Clone()).ToList();
      // WageData.Clone decides how deep each wage is copied; the list itself is always new.
      ret.Wages = Wages.Select(wa => wa.Clone()).ToList();
      return ret;
    }
  }

}
