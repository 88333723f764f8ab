using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.DataContracts;

namespace XTViewModel.UIClasses
{
    /// <summary>
    /// This class wraps the DalteRen.DataContracts.UserSettingsData class for the user interface. 
    /// </summary>
    public class UIUserSettings
    {
        /// <summary>
        /// All data about the current user
        /// </summary>
        public UserSettingsData Data { get; set; }

        public UIUserSettings(DalteRen.DataContracts.UserSettingsData data)
        {
            Data = data;
        }

        /// <summary>
        /// The user time zone id
        /// </summary>
        /// <see cref="https://docs.microsoft.com/en-us/dotnet/api/system.timezoneinfo.id"/>
        public string UserTimeZoneId
        {
            get
            {
                // A stored ID is returned only when it matches a time zone on this system; an
                // unknown ID gives null.
                if(Data.UserValues.ContainsKey("TimeZone"))
                {
                    return TimeZoneInfo.GetSystemTimeZones().SingleOrDefault(tz => tz.Id == Data.UserValues["TimeZone"])?.Id;
                }

                return null;
            }

            set
            {
                // Null is ignored, so a stored time zone can never be cleared through this setter.
                if (value != null)
                {
                    Data.UserValues["TimeZone"] = value;
                }
            }
        }

        /// <summary>
        /// A list of available time zones, one per display name.
        /// </summary>
        public static IEnumerable<TimeZoneInfo> TimeZones => _timeZones;

        /// <summary>
        /// Built once per process; zones sharing a display name are reduced to the first, so
        /// several IDs may not be offered.
        /// </summary>
        private static IEnumerable<TimeZoneInfo> _timeZones =
            TimeZoneInfo.GetSystemTimeZones().GroupBy(tz => tz.DisplayName).Select(x => x.First()).ToList();
    }
}
