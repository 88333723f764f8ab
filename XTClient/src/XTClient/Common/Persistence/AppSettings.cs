using System.IO;
using System.Xml.Serialization;
using DalteRen;
using XtUi.Common.Persistence;

namespace XTClient.Common.Persistence
{
    /// <summary>
    /// Paths of this client installation, kept as the "AppSettings" stream of the PersistenceHelper.
    /// </summary>
    public class AppSettings
    {
        private const string StreamKey = "AppSettings";

        public static AppSettings Instance { get; private set; } = new AppSettings();

        public string ExportPath { get; set; } = SharedConst.DEFAULT_PROJECTXTPATH;
        public string XslPath { get; set; } = SharedConst.DEFAULT_XSLPATH;
        public string LastAccountingXslPath { get; set; }
        public string LastNodeExportXslPath { get; set; }
        public string LastOverviewXslPath { get; set; }

        /// <summary>
        /// Reads the stream loaded by PersistenceHelper.LoadFromIso; a missing or unreadable stream keeps the defaults.
        /// </summary>
        public static void Load()
        {
            var stream = PersistenceHelper.Instance.GetStream(StreamKey);
            if (stream.Length == 0) return;
            try
            {
                Instance = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
            }
            catch (System.InvalidOperationException)
            {
            }
        }

        public static void Save()
        {
            var stream = new MemoryStream();
            new XmlSerializer(typeof(AppSettings)).Serialize(stream, Instance);
            PersistenceHelper.Instance.SaveStream(StreamKey, stream);
        }
    }
}
