using System;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for global settings as used by admin-users
  /// </summary>
  [DataContract]
  [Serializable]
  public class GlobalSettingsData
  {
    /// <summary>
    /// deny booking before account date for employees
    /// </summary>
    [DataMember]
    public bool DenyBookingBeforeAccountDate { get; set; }
    /// <summary>
    /// allow overlapping sessions
    /// </summary>
    [DataMember]
    public bool AllowSessionOverlap { get; set; }
    /// <summary>
    /// use LDAP Authentication (Active Directory)
    /// </summary>
    [DataMember]
    public bool UseLDAPAuthentication { get; set; }
    /// <summary>
    /// allow fastlogon for local users (NTLM), LDAP-Users are always fast logon
    /// </summary>
    [DataMember]
    public bool AllowFastLogon { get; set; }
    /// <summary>
    /// deny future booking for employees
    /// </summary>
    [DataMember]
    public bool DenyFutureBooking { get; set; }
    /// <summary>
    /// booking without time mode
    /// </summary>
    [DataMember]
    public bool BookingWithoutTime { get; set; }
    /// <summary>
    /// only show own sessions to employees
    /// </summary>
    [DataMember]
    public bool OnlyShowOwnSessions { get; set; }
    /// <summary>
    /// Enable exceeded reports (insufficients)
    /// </summary>
    [DataMember]
    public bool EnableExceededReport { get; set; }
  }
}
