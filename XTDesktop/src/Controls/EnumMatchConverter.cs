using System;
using System.Globalization;
using System.Windows.Data;

namespace XTDesktop.Controls
{
    /// <summary>
    /// Binds a radio button to one enum value: checked when the value is the parameter's member; checking it sets that member.
    /// </summary>
    public class EnumMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
