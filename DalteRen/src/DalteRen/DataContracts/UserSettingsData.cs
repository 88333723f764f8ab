/*
 * Holds one user's settings as a data contract. It keeps the node path IDs last opened, a number
 * of snap minutes, display and booking flags, and a dictionary of further string values.
 */
namespace DalteRen.DataContracts
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [System.Serializable]
    public class UserSettingsData
    {
        /// <summary>
        /// Starts every collection empty so that code working with a new instance can add to them
        /// without null checks. Deserialized instances do not run this constructor.
        /// </summary>
        public UserSettingsData()
        {
            this.LastOpenPackagesPathIDs = new List<ICollection<int>>();
            this.LastOpenFavouritePathIDs = new List<ICollection<int>>();
            this.LastPackagePathIDs = new List<int>();
            this.UserValues = new System.Collections.Generic.Dictionary<string, string>();
        }

        [DataMember]
        public ICollection<int> LastPackagePathIDs { get; set; }

        /// <summary>
        /// Each inner collection is one path of node IDs, so these properties hold several paths at
        /// once.
        /// </summary>
        [DataMember]
        public ICollection<ICollection<int>> LastOpenPackagesPathIDs { get; set; }

        [DataMember]
        public ICollection<ICollection<int>> LastOpenFavouritePathIDs { get; set; }

        [DataMember]
        public int snapMinutes { get; set; }

        [DataMember]
        public bool AllowSessionOverlap { get; set; }

        [DataMember]
        public System.Collections.Generic.Dictionary<string, string> UserValues { get; set; }

        [DataMember]
        public bool ShowActualWork { get; set; }

        [DataMember]
        public bool ShowFinishedWork { get; set; }

        [DataMember]
        public bool JustUserAP { get; set; }

        [DataMember]
        public bool ShowHoursInNode { get; set; }

        [DataMember]
        public bool BookingWithoutTime { get; set; }

        [DataMember]
        public bool NoRequestAtEditNodeChange { get; set; }

        [DataMember]
        public bool OnlyShowOwnSessions { get; set; }

        [DataMember]
        public bool OnlyShowOwnSessionsUser { get; set; }

        [DataMember]
        public bool SuppressUpdateHint { get; set; }
    }
}
