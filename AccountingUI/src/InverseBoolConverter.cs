using System;
using System.Globalization;
using System.Windows.Data;

namespace AccountingUI
{
    /// <summary>
    /// Binds a check box or radio button to the opposite of a bool, e.g. "Dry run" to PerformDeduction.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
