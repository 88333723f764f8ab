/*
 * Edits a whole-number value held between 0 and 100, shown in both a numeric up-down and a slider
 * that are kept in step. Each control's change handler writes the Value property, and the Value
 * change callback clamps the number and pushes it back to both controls. IsReadOnly disables both
 * controls and greys the up-down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for ProgressEdit.xaml
    /// </summary>
    public partial class ProgressEdit : UserControl
    {
        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Int16), typeof(ProgressEdit),
            new FrameworkPropertyMetadata(Convert.ToInt16(0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Defaults to true, and WPF raises no change callback for a default, so the constructor
        /// applies the read-only state itself.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ProgressEdit),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnReadOnlyChanged));


        public ProgressEdit()
        {
            InitializeComponent();
            this.SetReadOnly(this.IsReadOnly);
        }

        public Int16 Value
        {
            get { return (Int16)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }


        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ProgressEdit pEdit = sender as ProgressEdit;

            if (sender == null)
                return;


            // Writing back an out-of-range value re-enters this callback. For example, 150 sets
            // Value to 100, and the nested call pushes 100 to both controls before this call
            // finishes.
            pEdit.Value = (Int16)eventArgs.NewValue;

            if (pEdit.Value > 100)
                pEdit.Value = 100;

            if (pEdit.Value < 0)
                pEdit.Value = 0;
 
            // Setting the controls fires their change handlers, which write the same number back.
            // An unchanged dependency property raises no further callback, so the loop stops.
            pEdit.progressUpDown.Value = pEdit.Value;
            pEdit.progressSlider.Value = pEdit.Value;
 
        }

        private void progressSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt16 rounds a fractional slider position to the nearest value, with
            // halves going to even, so 42.5 becomes 42 and 43.5 becomes 44.
            this.Value = Convert.ToInt16(e.NewValue);
        }

        private void progressUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Convert.ToInt16 turns a null object into 0, so a cleared up-down sets Value to 0.
            this.Value = Convert.ToInt16(e.NewValue);
        }


        #region NoEdit
        /// <summary>
        /// NoEdit (boolean)
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// OnReadOnlyChanged for ReadOnly
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ProgressEdit pEdit = sender as ProgressEdit;

            if (sender == null)
                return;

            pEdit.SetReadOnly((bool)eventArgs.NewValue);
        }

        protected void SetReadOnly(bool isReadOnly)
        {
            SolidColorBrush color = (SolidColorBrush)new BrushConverter().ConvertFromString(isReadOnly ? "#EEEEEE" : "#FFFFFF");

            progressUpDown.Background = color;
            // Editing and enabling are switched together, so a read-only up-down accepts neither
            // typing nor spinning.
            progressUpDown.IsEditable = progressUpDown.IsEnabled = !isReadOnly;
            progressSlider.IsEnabled = !isReadOnly;
        }
        #endregion

        private void progressUpDown_ValueChanged_1(object sender, RadRangeBaseValueChangedEventArgs e)
        {           
            this.Value = Convert.ToInt16(e.NewValue);

        }
    }
}
