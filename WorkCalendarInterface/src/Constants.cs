namespace WorkCalendarInterface
{
    /// <summary>
    /// Allgemeine Konstanten für den Zeiterfassungsdienst
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Adressenzusatz für das Modul
        /// </summary>
        public const string ServiceAdressSuffix = "WorkCalendar/";

        /// <summary>
        /// feste Anzahl von Stunden pro Tag (gilt pauschal für alle Mitarbeiter)
        /// </summary>
        public const int DefaultWorkingHours = 8;
    }
}
