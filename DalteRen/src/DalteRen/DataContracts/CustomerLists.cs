using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for all customer-related lists
  /// </summary>
  [DataContract]
  [Serializable]
  public class CustomerLists
  {
    /// <summary>
    /// Constructor - initializes lists
    /// </summary>
    public CustomerLists()
    {
      // Both members are created up front so callers can add wages or set customer fields without
      // null checks; a deserialized instance may still carry whatever the sender sent.
      Customer = new CustomerData();
      Wages = new List<WageData>();
    }

    /// <summary>
    /// customer data
    /// </summary>
    [DataMember]
    public CustomerData Customer { get; set; }
    /// <summary>
    /// customer wages
    /// </summary>
    [DataMember]
    public ICollection<WageData> Wages { get; set; }
  }

}
