/*
 * Keeps named state objects in memory as JSON strings and moves them to and from the UserValues of
 * a UserSettingsData, where each key carries a _PersistObject_ prefix. SaveState serializes and
 * GetState deserializes with System.Text.Json.
 */
using System.Collections.Generic;
using System.Text.Json;
using DalteRen.DataContracts;

namespace XTViewModel.Persistence
{
    public class PersistenceBase
    {
        //for serializing the state objects, will be given to the usersettings when saving
        public Dictionary<string, string> _dictJsonObjects = new Dictionary<string, string>();

        public void LoadFromUserSettings(UserSettingsData data)
        {
            _dictJsonObjects.Clear();

            foreach (string key in data.UserValues.Keys)
                if (key.StartsWith("_PersistObject_"))
                    _dictJsonObjects.Add(key.Substring(15), data.UserValues[key]);
        }

        public void SaveToUserSettings(UserSettingsData data)
        {
            // Entries are only added or overwritten in data; prefixed keys already there are left
            // as they are.
            foreach (KeyValuePair<string, string> p in _dictJsonObjects)
            {
                string persiststring = "_PersistObject_" + p.Key;
                data.UserValues[persiststring] = p.Value;
            }
        }

        public void SaveState(string key, object data)
        {
            _dictJsonObjects[key] = JsonSerializer.Serialize(data);
        }

        public T GetState<T>(string key)
        {
            if (_dictJsonObjects.ContainsKey(key) == true)
            {
                // A missing key yields default(T), such as null or 0.
                return JsonSerializer.Deserialize<T>(_dictJsonObjects[key]);
            }
            else return default;
        }

        public void RemoveState(string key)
        {
            _dictJsonObjects.Remove(key);
        }
    }
}
