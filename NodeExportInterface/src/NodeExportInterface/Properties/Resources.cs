namespace NodeExportInterface.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the node export's settings (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("NodeExportInterface.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   The encoding named in the declaration of the exported XML.
        /// </summary>
        public static string XMLCharset => ResourceManager.GetString("XMLCharset", Culture);
    }
}
