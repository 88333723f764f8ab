using System.Collections.Generic;
using DalteRen.DataContracts;

namespace XTCore.Settings
{
    /// <summary>
    /// User Settings.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettings" /> class.
        /// </summary>
        public UserSettings ()
	    {
            // Starts with an empty favourites list and empty shared data, so callers never find
            // them null.
            FavouriteIDs = new List<ICollection<int>>();
            SharedSettings = new UserSettingsData();
        }
        /// <summary>
        /// Gets or sets the shared settings.
        /// </summary>
        /// <value>
        /// The shared settings.
        /// </value>
        public UserSettingsData SharedSettings { get; set; }

        /// <summary>
        /// Gets or sets the favourite ids.
        /// </summary>
        /// <value>
        /// The favourite ids.
        /// </value>
        public System.Collections.Generic.ICollection<System.Collections.Generic.ICollection<int>> FavouriteIDs { get; set; }
    }
}
