using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for TimeEdit.xaml
    /// </summary>
    public partial class TimeEdit : UserControl
    {
        bool _valid = false;

        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(TimeEdit),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimeEdit),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnReadOnlyChanged));

        /// <summary>
        /// Value (binding property)
        /// </summary>
        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set
            {
                // Temporarily add an hour o that setting via CTRL+V cannot stop the control from updating!
                SetValue(ValueProperty, value.AddHours(1.0d));
                // The shift by an hour forces two real changes, so the text is always reformatted
                // even when the new time equals the old one.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// OnValueChanged for ValueProperty
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            TimeEdit dEdit = sender as TimeEdit;

            if (sender == null)
                return;

            // DateTime.MinValue means no time: the box is blanked and marked invalid.
            if (((DateTime)eventArgs.NewValue).CompareTo(DateTime.MinValue) != 0)
            {
                dEdit.TimeText.Text = ((DateTime)eventArgs.NewValue).ToString("HH:mm");
                dEdit._valid = true;
            }
            else
            {
                dEdit.TimeText.Text = "";
                dEdit._valid = false;
            }
        }

        /// <summary>
        /// OnReadOnlyChanged for ReadOnly
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            TimeEdit bEdit = sender as TimeEdit;

            if (sender == null)
                return;

            bool noEdit = (bool)eventArgs.NewValue;

            bEdit.TimeText.IsReadOnly = noEdit;
        }

        /// <summary>
        /// NoEdit (boolean)
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }


        /// <summary>
        /// IsValid (boolean)
        /// </summary>
        public bool IsValid
        {
            get { return _valid; }
        }

        private string _errormsg = "";

        /// <summary>
        /// ErrorDescription (read only string) message indicating whose control is invalid
        /// </summary>
        public string ErrorDescription
        {
            get { return _errormsg; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public TimeEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TimeText_KeyUp event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            if (e.Key == Key.OemPeriod)
            {
                if (t.Text.Length > 0)
                {
                    // colon was pressed on french keyboard
                }
            }
        }

        /// <summary>
        /// TimeText_PreviewKeyUp event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// TimeText_PreviewTextInput event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            // The limit counts the existing text minus the selection before this key, so "HH:mm"
            // caps input at 5 characters. A key failing the character check is dropped.
            if (!this.TimeTextAllowed(e.Text) || (t.Text.Length - t.SelectionLength) >= 5)   // max 5 letters
            {
                e.Handled = true;
                return;
            }

            // allow colon at start input
            if (e.Text == ":" && t.Text.Length == 1)
            {
                t.Text = t.Text.Insert(0, "0");
                t.CaretIndex = t.Text.Length;
            }

            // With two or more characters and no colon, one is inserted after the second. A caret
            // after position 2 stays put; one at or before it moves right past the new colon.
            if (t.Text.Length >= 2 && e.Text != ":")
            // insert colon once two characters reached
            {
                if (t.Text.Contains(':') == false)
                {
                    int pos = t.CaretIndex;

                    t.Text = t.Text.Insert(2, ":");

                    if (pos > 2)
                        t.CaretIndex = (pos);
                    else
                        t.CaretIndex = (pos + 1);
                }
            }

            // This runs before the typed character is inserted, so it checks the earlier single
            // digit. Example: "8" followed by "3" gives "08:" and then "08:3".
            if (t.Text.Length == 1)
            {
                // simplify inputing times 8:00, 9:00, etc, for normal start times automatically add 0 at start and colon at end
                if (t.Text[0] >= '3' && t.Text[0] <= '9')
                {
                    t.Text = t.Text.Insert(0, "0");
                    t.Text = t.Text.Insert(2, ":");
                    t.CaretIndex = 3;
                }
            }
        }

        /// <summary>
        /// TimeText_LostFocus event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            // append colon if not given
            if (!t.Text.Contains(':'))
                t.Text += ":00";

            // Parsing uses the current culture, so a result that is not a time of day, such as a
            // date, also passes.
            if (DateTime.TryParse(this.TimeText.Text, out DateTime time))
            {
                _valid = true;
                // Only the time of day is replaced and the date part of Value is kept. The
                // setter's hour shift makes the text refresh even when the time is unchanged.
                Value = Value.Date + time.TimeOfDay;
                // This shows the short time in the current culture, which can differ from the
                // "HH:mm" format used by OnValueChanged.
                TimeText.Text = time.ToShortTimeString();
            }
            else
            {
                // A failed parse blanks the box and leaves Value unchanged.
                this.TimeText.Text = "";
                _valid = false;
                _errormsg = CommonStrings.Strings.Error_Conversion;
            }
        }


        private bool TimeTextAllowed(string text)
        {
            return Array.TrueForAll(text.ToCharArray(), (char c) =>
            {
                // Control characters are allowed so that editing keys that arrive as text input
                // are not blocked.
                return Char.IsDigit(c) || Char.IsControl(c) || c == ':';
            });
        }

        /// <summary>
        /// TimeText_GotFocus event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            t.CaretIndex = t.Text.Length;   // move cursor to the end

            // select all contents
            t.SelectionStart = 0;
            t.SelectionLength = t.Text.Length;
        }

        /// <summary>
        /// TimeText_PreviewKeyDown event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // no action
        }

        /// <summary>
        /// TimeText_TextChanged event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TimeText_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Only the text and the validity flag are cleared; Value keeps its last time.
        /// </summary>
        public void ClearDisplay()
        {
            _valid = false;
            TimeText.Text = "";
        }


    }
}
