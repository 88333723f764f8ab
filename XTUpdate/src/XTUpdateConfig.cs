/*
 * Settings that the update passes between processes as XML, plus a fixed list of file names that
 * the copy step never replaces. Only the public properties go through XmlSerializer. The exclude
 * list is private, so the constructor rebuilds it in every instance, including deserialized ones.
 */
using System;
using System.Collections.Generic;

namespace XTUpdate
{
    /// <summary>
    /// ServerUpdate makes PerformClientUpdate clean up and run the script itself. Any other value
    /// makes it relaunch the setup.
    /// </summary>
    [Serializable]
    public enum UpdateMode
    {
        ClientUpdate,
        CleanUpAndRestartMain,
        ServerUpdate
    }

    [Serializable]
    public class XTUpdateConfig
    {
        private List<string> _excludeFiles = new List<string>();

        public XTUpdateConfig()
        {
            _excludeFiles.Add("xtdesktop.exe.config");
            _excludeFiles.Add("xthost.exe.config");
            _excludeFiles.Add("projektxt.ini");
        }

        public UpdateMode Mode { get; set; }
        public string UpdateFile { get; set; }
        public string BasePathClient { get; set; }
        public string WorkFolderClient { get; set; }
        public string BackupFolderClient { get; set; }
        public string NewVersionFolderServer { get; set; }
        public string RestartExe { get; set; }
        public string RestartFolder { get; set; }
        public string SetupScript { get; set; }

        public bool DoSkipFile(string fileName)
        {
            // The name is lowercased first because all list entries are lowercase, so matching
            // ignores case. A null name throws here.
            if (_excludeFiles.Contains(fileName.ToLower()))
            {
                return true;
            }

            return false;
        }
    }
}
