/*
 * Bundles a package node with its sessions, employees, groups, wages, costs and access data, plus
 * flags and free hour and cost figures, for transfer as one data contract. The constructor gives
 * each collection, the access data and Node an empty default, while Customer, ClientName and
 * PackagePath start null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DalteRen.Enums;

namespace DalteRen.DataContracts
{
    /// <summary>
    /// Container for package related informations
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class PackageLists
    {
        /// <summary>
        /// The data contract serializer builds objects without running constructors, so these
        /// defaults apply only to instances created in code.
        /// </summary>
        public PackageLists()
        {
            this.Sessions = new List<SessionData>();
            this.Employees = new List<EmployeeData>();
            this.Groups = new List<GroupData>();
            this.Wages = new List<WageData>();
            this.Costs = new List<CostData>();
            this.AccessPackage = new AccessEntityData();
            this.Node = new PackageData();
            this.ValidStrucTimeStamp = false;
        }

        [DataMember]
        [System.Obsolete]
        public string ClientName { get; set; }

        [DataMember]
        public CustomerData Customer { get; set; }

        [DataMember]
        public ICollection<SessionData> Sessions { get; set; }

        [DataMember]
        public ICollection<EmployeeData> Employees { get; set; }

        [DataMember]
        public ICollection<WageData> Wages { get; set; }

        [DataMember]
        public AccessEntityData AccessPackage { get; set; }

        [DataMember]
        public bool CanAddSession { get; set; }

        [DataMember]
        public decimal FreeCreditHours { get; set; }

        [DataMember]
        public string PackagePath { get; set; }

        [DataMember]
        public PackageData Node { get; set; }

        [DataMember]
        public int FreeCreditHoursPackageID { get; set; }

        [DataMember]
        public ICollection<CostData> Costs { get; set; }

        [DataMember]
        public bool CanAddCost { get; set; }

        [DataMember]
        public decimal FreeNetCost { get; set; }

        [DataMember]
        public ICollection<GroupData> Groups { get; set; }

        [DataMember]
        public bool ValidStrucTimeStamp { get; set; }

        /// <summary>
        /// Creates a shallow copy of PackageLists
        /// </summary>
        public PackageLists FlatClone()
        {
            // MemberwiseClone copies references only, so the copy shares Sessions, Costs, Node and
            // the other objects with the original. A session added to one list shows in both.
            return (PackageLists)this.MemberwiseClone();
        }
    }
}
