using System;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a timeaxx-license
  /// </summary>
  [DataContract]
  [Serializable]
  public class LicenceData
  {
    
    /// <summary>
    /// ContractClass for different modules
    /// </summary>
    [DataContract]
    [Serializable]
    public class LicenseSwitches
    {
      /// <summary>
      /// create session using calendar
      /// </summary>
      [DataMember]
      public bool EnableWorkCalendar { get; set; }
      /// <summary>
      /// create session using stopwatch
      /// </summary>
      [DataMember]
      public bool EnableStopWatch { get; set; }
      /// <summary>
      /// use user fields instead of anafore
      /// </summary>
      [DataMember]
      public bool EnableUserFields { get; set; }
    }

    /// <summary>
    /// licence taker
    /// </summary>
    [DataMember]
    public string LicenceTaker { get; set; }
    /// <summary>
    /// number of seats
    /// </summary>
    [DataMember]
    public int Seats { get; set; }
    /// <summary>
    /// expiry date
    /// </summary>
    [DataMember]
    public DateTime ExpiryDate { get; set; }
    /// <summary>
    /// WebUI Enabled
    /// </summary>
    [DataMember]
    public bool WebEnabled { get; set; }
    /// <summary>
    /// Two-Step-Deduction is Enabled
    /// </summary>
    [DataMember]
    public bool TwoStepDeduction { get; set; }
    /// <summary>
    /// Attachments enabled
    /// </summary>
    [DataMember]
    public bool AttachmentsEnabled { get; set; }
    /// <summary>
    /// enabled modules
    /// </summary>
    [DataMember]
    public LicenseSwitches Switches { get; set; } = new LicenseSwitches();
  }
}
