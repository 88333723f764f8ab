namespace NodeExportClient
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the node export module's texts (Strings.resx).
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        internal Strings()
        {
        }

        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("NodeExportClient.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string DefaultSettingsName => ResourceManager.GetString("DefaultSettingsName", Culture);
    }
}
