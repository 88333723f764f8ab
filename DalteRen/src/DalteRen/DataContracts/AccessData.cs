/*
 * Data contracts for serializing access rights: per-column settings, per-entity permission flags
 * with a matching set of changeable flags, and account-wide flags. AccessEntityData owns a list of
 * AccessColumData entries and can copy itself through Clone without sharing that list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalteRen.DataContracts
{
    [DataContract]
    public class AccessColumData
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int ColumnID { get; set; }

        [DataMember]
        public bool Enabled { get; set; }
    }

    [DataContract]
    public class AccessEntityData
    {
        /// <summary>
        /// Columns starts as an empty list so callers can add entries at once.
        /// DataContractSerializer does not run constructors, so after deserialization Columns holds
        /// whatever the payload carried.
        /// </summary>
        public AccessEntityData()
        {
            Columns = new List<AccessColumData>();
        }

        [DataMember]
        public ICollection<AccessColumData> Columns { get; set; }

        [DataMember]
        public bool HasReadAccess { get; set; }
        [DataMember]
        public bool HasEditAccess { get; set; }
        [DataMember]
        public bool HasAddAccess { get; set; }
        [DataMember]
        public bool HasDeleteAccess { get; set; }
        [DataMember]
        public bool HasAddSessionAccess { get; set; }
        [DataMember]
        public bool HasLocalAdminAccess { get; set; }
        [DataMember]
        public bool HasFullAccess { get; set; }
        [DataMember]
        public bool HasTreeAccess { get; set; }

        /// <summary>
        /// Each Is...Changeable flag is its own member; nothing in this class ties it to the
        /// Has...Access flag of the same name.
        /// </summary>
        [DataMember]
        public bool IsReadChangeable { get; set; }
        [DataMember]
        public bool IsEditChangeable { get; set; }
        [DataMember]
        public bool IsAddChangeable { get; set; }
        [DataMember]
        public bool IsDeleteChangeable { get; set; }
        [DataMember]
        public bool IsAddSessionChangeable { get; set; }
        [DataMember]
        public bool IsLocalAdminChangeable { get; set; }
        [DataMember]
        public bool IsFullChangeable { get; set; }
        [DataMember]
        public bool IsTreeChangeable { get; set; }

        [DataMember]
        public int UserID { get; set; }

        [DataMember]
        public bool DeleteAccess { get; set; }

        [DataMember]
        public bool ViaGroup { get; set; }

        /// <summary>
        /// MemberwiseClone copies every flag and UserID by value. Columns is then replaced by a new
        /// list holding the same AccessColumData objects. Adding or removing columns on the copy
        /// leaves the original list alone, but changing a shared column's Enabled shows in both.
        /// Columns must not be null here, since the List constructor throws ArgumentNullException
        /// on null.
        /// </summary>
        public AccessEntityData Clone()
        {
            // MemberwiseClone returns an object of the same runtime type, so the as cast does not
            // yield null.
            AccessEntityData newAccessData = this.MemberwiseClone() as AccessEntityData;
            newAccessData.Columns = new List<AccessColumData>(this.Columns);
            return newAccessData;
        }
    }

    [DataContract]
    public class AccessGlobalData
    {
        [DataMember]
        public bool HasSupervisorAccess { get; set; }
        [DataMember]
        public bool HasAccountancyAccess { get; set; }
        [DataMember]
        public bool HasWebAccess { get; set; }
        [DataMember]
        public bool HasCostAccess { get; set; }
        [DataMember]
        public short BookingDays { get; set; }

    }
}
