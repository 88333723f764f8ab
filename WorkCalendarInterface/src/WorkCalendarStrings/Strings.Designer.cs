namespace WorkCalendarStrings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WorkCalendarInterface.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Feiertag hinzufügen.
        /// </summary>
        public static string Caption_AddHoliday {
            get {
                return ResourceManager.GetString("Caption_AddHoliday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Krankheit eintragen.
        /// </summary>
        public static string Caption_AddIllness {
            get {
                return ResourceManager.GetString("Caption_AddIllness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Urlaub eintragen.
        /// </summary>
        public static string Caption_AddVacation {
            get {
                return ResourceManager.GetString("Caption_AddVacation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arbeitsverhalten ergänzen.
        /// </summary>
        public static string Caption_AddWorkplanPeriod {
            get {
                return ResourceManager.GetString("Caption_AddWorkplanPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Überstunden berechnen.
        /// </summary>
        public static string Caption_CalculateOvertime {
            get {
                return ResourceManager.GetString("Caption_CalculateOvertime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arbeitszeit löschen.
        /// </summary>
        public static string Caption_DeleteWorkplanPeriod {
            get {
                return ResourceManager.GetString("Caption_DeleteWorkplanPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ist-Zeit bearbeiten.
        /// </summary>
        public static string Caption_EditHours {
            get {
                return ResourceManager.GetString("Caption_EditHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sondererfassung.
        /// </summary>
        public static string Caption_EditSpecialHours {
            get {
                return ResourceManager.GetString("Caption_EditSpecialHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arbeitszeit bearbeiten.
        /// </summary>
        public static string Caption_EditWorkplanPeriod {
            get {
                return ResourceManager.GetString("Caption_EditWorkplanPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Füllen.
        /// </summary>
        public static string Caption_Fill {
            get {
                return ResourceManager.GetString("Caption_Fill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Urlaub gutschreiben.
        /// </summary>
        public static string Caption_FillVacation {
            get {
                return ResourceManager.GetString("Caption_FillVacation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Erster Tag.
        /// </summary>
        public static string Caption_FirstDay {
            get {
                return ResourceManager.GetString("Caption_FirstDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag.
        /// </summary>
        public static string Caption_HolidayDate {
            get {
                return ResourceManager.GetString("Caption_HolidayDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stunden-Übersicht.
        /// </summary>
        public static string Caption_HourOverview {
            get {
                return ResourceManager.GetString("Caption_HourOverview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HourOverview.xls.
        /// </summary>
        public static string Caption_HourOverviewFilename {
            get {
                return ResourceManager.GetString("Caption_HourOverviewFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Krank.
        /// </summary>
        public static string Caption_Ill {
            get {
                return ResourceManager.GetString("Caption_Ill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Krankheitsstunden.
        /// </summary>
        public static string Caption_IllHours {
            get {
                return ResourceManager.GetString("Caption_IllHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hinweis.
        /// </summary>
        public static string Caption_Info {
            get {
                return ResourceManager.GetString("Caption_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Letzter Tag.
        /// </summary>
        public static string Caption_LastDay {
            get {
                return ResourceManager.GetString("Caption_LastDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Letzten Urlaubstag halb.
        /// </summary>
        public static string Caption_LastDayHalfVacation {
            get {
                return ResourceManager.GetString("Caption_LastDayHalfVacation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mo-Fr bis heute.
        /// </summary>
        public static string Caption_MonToFriShort {
            get {
                return ResourceManager.GetString("Caption_MonToFriShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Feiertag entfernen.
        /// </summary>
        public static string Caption_RemoveHoliday {
            get {
                return ResourceManager.GetString("Caption_RemoveHoliday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Krankheit austragen.
        /// </summary>
        public static string Caption_RemoveIllness {
            get {
                return ResourceManager.GetString("Caption_RemoveIllness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Urlaub austragen.
        /// </summary>
        public static string Caption_RemoveVacation {
            get {
                return ResourceManager.GetString("Caption_RemoveVacation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Für Folgejahre wiederholen.
        /// </summary>
        public static string Caption_RepeatHolidayForYears {
            get {
                return ResourceManager.GetString("Caption_RepeatHolidayForYears", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sitzungen.
        /// </summary>
        public static string Caption_SessionList {
            get {
                return ResourceManager.GetString("Caption_SessionList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Besonderheiten.
        /// </summary>
        public static string Caption_SpecialHours {
            get {
                return ResourceManager.GetString("Caption_SpecialHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Urlaub.
        /// </summary>
        public static string Caption_Vacation {
            get {
                return ResourceManager.GetString("Caption_Vacation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Urlaubsstunden.
        /// </summary>
        public static string Caption_VacationHours {
            get {
                return ResourceManager.GetString("Caption_VacationHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KW.
        /// </summary>
        public static string Caption_Week {
            get {
                return ResourceManager.GetString("Caption_Week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arbeitszeiten.
        /// </summary>
        public static string Caption_Workplan {
            get {
                return ResourceManager.GetString("Caption_Workplan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eintrag darf nicht in der Vergangenheit liegen.
        /// </summary>
        public static string Error_DateMustBeInFuture {
            get {
                return ResourceManager.GetString("Error_DateMustBeInFuture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Es gibt kein geleistete Stunden, die den Urlaubsstunden ausgleichen.
        /// </summary>
        public static string Error_DebithoursUnmatchVacationOrIllHour {
            get {
                return ResourceManager.GetString("Error_DebithoursUnmatchVacationOrIllHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Es muss ein Mitarbeiter ausgewählt sein.
        /// </summary>
        public static string Error_EmployeeNotSet {
            get {
                return ResourceManager.GetString("Error_EmployeeNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Das Datum für den ersten Tag liegt nach dem letzten Tag.
        /// </summary>
        public static string Error_EndBeforeStart {
            get {
                return ResourceManager.GetString("Error_EndBeforeStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der letzte Eintrag kann nicht gelöscht werden.
        /// </summary>
        public static string Error_LastEntryCannotBeDeleted {
            get {
                return ResourceManager.GetString("Error_LastEntryCannotBeDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der Mitarbeiter hat nicht genug Urlaub.
        /// </summary>
        public static string Error_NotEnoughVacationLeft {
            get {
                return ResourceManager.GetString("Error_NotEnoughVacationLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der letzte Tag der Arbeitszeitperiode für die berechnet werden sollen überstunden, stimmt nicht mit dem Datum überein.
        /// </summary>
        public static string Error_OvertimeDateDoesNotMatch {
            get {
                return ResourceManager.GetString("Error_OvertimeDateDoesNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Es muss einen Hinweis geben.
        /// </summary>
        public static string Error_RemarkRequired {
            get {
                return ResourceManager.GetString("Error_RemarkRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Änderung der Arbeitszeit darf nicht vor dem Datum der letzten Überstundenberechnung erfolgen.
        /// </summary>
        public static string Error_WorkplanChangeBeforeOvertimeDate {
            get {
                return ResourceManager.GetString("Error_WorkplanChangeBeforeOvertimeDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arbeitszeitrechner.
        /// </summary>
        public static string Header_Workcalendar {
            get {
                return ResourceManager.GetString("Header_Workcalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bearbeitung von Abends?nden ist für Krankheits- und Urlaubsstunden nicht vorgesehen.\nBitte die Stunden in der vorgesehenen Spalte vergeben.
        /// </summary>
        public static string Phrase_EditHoursHint {
            get {
                return ResourceManager.GetString("Phrase_EditHoursHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Soll das Modul den Urlaub neu berechnen?.
        /// </summary>
        public static string Phrase_RequestCalculation {
            get {
                return ResourceManager.GetString("Phrase_RequestCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bitte die Mitarbeiter auswählen, denen der Urlaub gutgeschrieben werden soll.
        /// </summary>
        public static string Phrase_SelectFillVacationEmployees {
            get {
                return ResourceManager.GetString("Phrase_SelectFillVacationEmployees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sie haben das Urlaubskonto verändert. Bitte führen Sie jetzt eine Urlaubsfüllung durch.
        /// </summary>
        public static string Phrase_VacationAccountChanged {
            get {
                return ResourceManager.GetString("Phrase_VacationAccountChanged", resourceCulture);
            }
        }
    }
}
