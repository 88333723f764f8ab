/*
 * Gives typed access to the stopwatch module's texts: each property looks up its key through one
 * ResourceManager that is created on first use.
 */
namespace StopwatchStrings
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the stopwatch module's texts (Strings.resx).
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        internal Strings()
        {
        }

        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("StopwatchStrings.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// Null makes every lookup use the current UI culture; setting it changes the language of
        /// all three texts at once.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Caption_StartRecording => ResourceManager.GetString("Caption_StartRecording", Culture);
        public static string Header_Stopwatch => ResourceManager.GetString("Header_Stopwatch", Culture);
        public static string Phrase_RecordingsStillOpen => ResourceManager.GetString("Phrase_RecordingsStillOpen", Culture);
    }
}
