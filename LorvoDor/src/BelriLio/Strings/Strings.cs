namespace BelriLio.Strings
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed resource class of the user fields tab's texts (Strings.resx).
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;

        internal Strings()
        {
        }

        public static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("BelriLio.Strings.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Header_SmallTab => ResourceManager.GetString("Header_SmallTab", Culture);
    }
}
