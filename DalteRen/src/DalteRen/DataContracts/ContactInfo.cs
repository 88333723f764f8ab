using System;
using System.Runtime.Serialization;


namespace DalteRen.DataContracts
{
  /// <summary>
  /// DataContract Class for a contact, used by employees
  /// </summary>
  [DataContract]
  [Serializable]
  public class ContactInfo
  {
    /// <summary>
    /// street name and housenumber
    /// </summary>
    [DataMember]
    public string Street { get; set; }
    /// <summary>
    /// Postal Code
    /// </summary>
    [DataMember]
    public string PostalCode { get; set; }
    /// <summary>
    /// Place
    /// </summary>
    [DataMember]
    public string Place { get; set; }
    /// <summary>
    /// phone number
    /// </summary>
    [DataMember]
    public string Phone { get; set; }
    /// <summary>
    /// fax number
    /// </summary>
    [DataMember]
    public string Fax { get; set; }
    /// <summary>
    /// mobile phone number
    /// </summary>
    [DataMember]
    public string Mobile { get; set; }
    /// <summary>
    /// email address
    /// </summary>
    [DataMember]
    public string MailAdr { get; set; }

    /// <summary>
    /// returns a clone
    /// </summary>
    /// <returns></returns>
    public ContactInfo Clone()
    {
      // All members are strings, so a shallow memberwise copy is enough; the clone shares no
      // mutable state with the original.
      return (ContactInfo)this.MemberwiseClone();
    }
  }
}
