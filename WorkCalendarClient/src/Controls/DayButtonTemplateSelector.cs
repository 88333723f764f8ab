/*
 * Picks a display template for each Telerik calendar button and rewrites the button's text with
 * hour totals taken from the shared vmHoursManager instance. Week-number buttons get a weekly
 * summary, and date buttons get the day's totals plus vacation or illness captions. Fields are
 * joined with ';', and DayTextConverter turns them into separate lines. In designer mode no data
 * is queried, and placeholder text is appended instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Calendar;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using XTBaseData;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarClient.Controls
{
    public class myCalendarButtonContent : CalendarButtonContent
    {
        public string Text2 { get; set; }
    }

    /// <summary>
    /// Shows the ';'-separated fields the selector writes into a day button's text one per line.
    /// </summary>
    public class DayTextConverter : IValueConverter
    {
        /// <summary>
        /// Returns null for any value that is not a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => (value as string)?.Replace(';', '\n');

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }

    public class DayButtonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate WeekNumberTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate HolidayTemplate { get; set; }

        /// <summary>
        /// Besides choosing a template, this mutates the item's Text as a side effect.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
           // Expects a CalendarButtonContent; the Date read below dereferences it without a null
           // check.
           var contentItem = item as CalendarButtonContent;

           DateTime calDate = contentItem.Date;
           vmHoursManager vm = vmHoursManager.Instance;


           if (contentItem.ButtonType == CalendarButtonType.WeekNumber)
           {
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(container))
                {
                    contentItem.Text += ";42"; // Для дизайнера нагенерируем цифрок

                }
                else
                {
                    // The returned day is discarded, so this call matters only for its effect on
                    // vm before the week summary is read.
                    vm.GetDay(calDate.AddDays(8));
                    HoursDayData weekSummary = vm.GetWeekSummary(calDate);

                    // Cuts the text back to the week number, so a repeated selection replaces the
                    // old summary instead of appending a second one.
                    if (contentItem.Text.Contains(';')) contentItem.Text = contentItem.Text.Substring(0, contentItem.Text.IndexOf(';'));

                    // Produces "week;done/planned", where done is credit, vacation, ill and
                    // special hours summed, and planned is debit hours.
                    contentItem.Text += ";" + InterfaceTools.DurationToStr((weekSummary.CreditHours + weekSummary.VacationHours + weekSummary.IllHours + weekSummary.SpecialHours), false) + "/" + InterfaceTools.DurationToStr(weekSummary.DebitHours, false);
                }

                return WeekNumberTemplate;
            }

           if (contentItem.ButtonType == CalendarButtonType.TodayDate || contentItem.ButtonType == CalendarButtonType.Date)
           {
               if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(container))
               {
                   contentItem.Text += ";42"; // Для дизайнера нагенерируем цифрок
               }
               else
               {
                   // Runs only in month view with a start date set; other views skip this preload.
                   if (WorkCalendarMain.calendarControl.DisplayDateStart != null && WorkCalendarMain.calendarControl.DisplayMode == DisplayMode.MonthView)
                   {
                       vm.GetDay(WorkCalendarMain.calendarControl.DisplayDateStart.Value.AddDays(15)); // по среднему выбранному месяцу проходим, чтобы прогнался запрос по неделям
                   }
                   // A missing day is treated as all-zero hours.
                   HoursDayData hours = vm.GetDay(calDate) ?? new HoursDayData();

                   if (hours.DebitHours > 0 || hours.CreditHours > 0 || hours.SpecialHours > 0)
                   {
                       // For example, day 5 with 8 credit and 8 debit hours gives "5;" plus both
                       // durations separated by '/'.
                       contentItem.Text = calDate.Day.ToString() + ";" + InterfaceTools.DurationToStr((hours.CreditHours + hours.VacationHours + hours.IllHours + hours.SpecialHours), false) + "/" + InterfaceTools.DurationToStr(hours.DebitHours, false);
                   }
                   else
                   {
                       // The trailing ';' keeps an empty second line, so the captions below stay
                       // on the third line and after.
                       contentItem.Text = calDate.Day.ToString()+";";
                   }

                   if(hours.VacationHours > 0) contentItem.Text+=";"+WorkCalendarStrings.Strings.Caption_Vacation;

                   if(hours.IllHours > 0) contentItem.Text+=";"+WorkCalendarStrings.Strings.Caption_Ill;

                   // Zero debit hours select the holiday template, after the captions have already
                   // been appended.
                   if (hours.DebitHours == 0) return HolidayTemplate;
               }
               return DateTemplate;
           }


            return DefaultTemplate;
        }
    }
}
