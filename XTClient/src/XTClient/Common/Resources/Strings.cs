/*
 * Exposes the client's localized texts as static properties, each looked up by key through one
 * lazily created ResourceManager with the Culture below.
 */
namespace XTClient.Common.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the client library's texts (Strings.resx).
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        internal Strings()
        {
        }

        /// <summary>
        /// Created on first use; the base name must match the embedded Strings resource.
        /// </summary>
        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("XTClient.Common.Resources.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// When null, lookups fall back to the thread's current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string DeleteCustomer => ResourceManager.GetString("DeleteCustomer", Culture);
        public static string DeleteEmployee => ResourceManager.GetString("DeleteEmployee", Culture);
        public static string EditCustomer => ResourceManager.GetString("EditCustomer", Culture);
        public static string Sessions => ResourceManager.GetString("Sessions", Culture);
    }
}
