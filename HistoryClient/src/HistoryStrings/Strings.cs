/*
 * Gives typed access to the history module's resource texts.
 */
namespace HistoryStrings
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the history module's texts (Strings.resx).
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        internal Strings()
        {
        }

        /// <summary>
        /// Created on first use and then reused; a null Culture makes lookups use the current UI
        /// culture.
        /// </summary>
        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("HistoryStrings.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string History_Header => ResourceManager.GetString("History_Header", Culture);
    }
}
