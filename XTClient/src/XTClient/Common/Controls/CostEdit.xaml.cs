/*
 * Edits a nullable decimal amount through a text box. The Value property binds two-way by default
 * and writes its formatted text into the box on each change; losing focus parses the typed text
 * back into Value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Money amount editor: shows the value with two decimals, an empty box is null.
    /// </summary>
    public partial class CostEdit : UserControl
    {
        /// <summary>
        /// The change callback reformats the text whether the value comes from a binding or from
        /// LostFocus, e.g. 1234.5 shows as 1,234.50 under an English culture.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(CostEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CostEdit)d).ShowValue()));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CostEdit),
            new FrameworkPropertyMetadata(false, (d, e) => ((CostEdit)d).CostText.IsReadOnly = (bool)e.NewValue));

        public CostEdit()
        {
            InitializeComponent();
        }

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private void ShowValue()
        {
            CostText.Text = Value.HasValue ? Value.Value.ToString("N2") : string.Empty;
        }

        /// <summary>
        /// Text that is no amount is dropped and the last value shown again.
        /// </summary>
        private void CostText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blank text clears the value, and text that parses as currency in the current culture
            // is rounded to cents with banker's rounding (12.345 becomes 12.34). Any other text
            // leaves Value unchanged.
            if (string.IsNullOrWhiteSpace(CostText.Text))
                Value = null;
            else if (decimal.TryParse(CostText.Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out decimal value))
                Value = Math.Round(value, 2);
            // Called directly because setting Value to its current value raises no change
            // callback; this also puts the last valid value back over unparsable text.
            ShowValue();
        }
    }
}
