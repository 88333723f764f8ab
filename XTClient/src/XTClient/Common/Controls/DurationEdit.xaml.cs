using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DalteRen;
using XTViewModel;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for DurationEdit.xaml
    /// </summary>
    public partial class DurationEdit : UserControl
    {
        /// <summary>
        /// Example: "8", "12,5" and "3:45" match, but "123" does not, since this pattern allows at
        /// most two whole-hour digits.
        /// </summary>
        private static readonly Regex _EDIT = new Regex("^\\d\\d?([\\.\\,\\:]?\\d?\\d?)?$"); // one or two digits followed by optional ".", "," or ":" followed by optional one or two digits
        /// <summary>
        /// The whole-hour digits are optional here as well, so "-" or "" match alone and a minus
        /// sign can be typed before any digit.
        /// </summary>
        private static readonly Regex _EDITNeg = new Regex("^-?\\d?\\d?([\\.\\,\\:]?\\d?\\d?)?$"); // as above with an optional minus
        private static readonly Regex _EDITLarge = new Regex("^\\d\\d*([\\.\\,\\:]?\\d?\\d?)?$"); // one or more digits followed by optional ".", "," or ":" followed by optional one or two digits
        private static readonly Regex _EDITNegLarge = new Regex("^-?\\d\\d*([\\.\\,\\:]?\\d?\\d?)?$"); // as above with an optional minus

        /// <summary>
        /// Set by the change callbacks and by LostFocus; an empty display counts as invalid unless
        /// the box is nullable and was left blank.
        /// </summary>
        bool _valid = false;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(DurationEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        /// <summary>
        /// The default is zero and not null, so a nullable box that is never bound shows "0" and
        /// not an empty text.
        /// </summary>
        public static readonly DependencyProperty NullableValueProperty = DependencyProperty.Register("NullableValue", typeof(decimal?), typeof(DurationEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNullableValueChanged));
        public static readonly DependencyProperty IsNullableProperty = DependencyProperty.Register("IsNullable", typeof(bool), typeof(DurationEdit),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsNullableChanged));
        /// <summary>
        /// Read-only by default; hosts must set it to false before anything can be typed.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DurationEdit),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnReadOnlyChanged));

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public DurationEdit()
        {
            this.InitializeComponent();

            // Copies the default into the text box, because the change callback does not run for
            // the default value.
            this.DurationText.IsReadOnly = IsReadOnly;
        }

        protected void CheckValid()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Value (binding property)
        /// </summary>
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set
            {
                // Temporarily add an hour o that setting via CTRL+V cannot stop the control from updating!
                SetValue(ValueProperty, value + 1.0m);
                // Going through value + 1 forces two real changes, so OnValueChanged rewrites the
                // text even when the parsed value equals the stored one. Example: the stored value
                // is 2 and the user pastes "2:00"; this resets the text to the formatted form.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Value (binding property)
        /// </summary>
        public decimal? NullableValue
        {
            get { return (decimal?)GetValue(NullableValueProperty); }
            set { SetValue(NullableValueProperty, value); }
        }

        /// <summary>
        /// OnValueChanged for ValueProperty
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            DurationEdit dEdit = sender as DurationEdit;

            if (sender == null)
                return;

            // The text is always reformatted from the value, which overwrites whatever the user
            // typed.
            dEdit.DurationText.Text = InterfaceTools.DurationToStr( (decimal) eventArgs.NewValue, false );

            if (dEdit.DurationText.Text.Length > 0)
                dEdit._valid = true;
            else
                dEdit._valid = false;
        }

        /// <summary>
        /// OnNullableValueChanged for NullableValueProperty
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnNullableValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            DurationEdit dEdit = sender as DurationEdit;

            if (sender == null)
                return;

            // A null value shows an empty box and leaves the control marked invalid until the next
            // LostFocus.
            decimal? v = (decimal?)eventArgs.NewValue;
            dEdit.DurationText.Text = v.HasValue ? InterfaceTools.DurationToStr(v.Value, false) : string.Empty;

            if (dEdit.DurationText.Text.Length > 0)
                dEdit._valid = true;
            else
                dEdit._valid = false;
        }



        /// <summary>
        /// OnIsNullableChanged for IsNullable
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnIsNullableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// OnReadOnlyChanged for ReadOnly
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public static void OnReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            DurationEdit bEdit = sender as DurationEdit;

            if (sender == null)
                return;

            bool noEdit = (bool)eventArgs.NewValue;

            bEdit.DurationText.IsReadOnly = noEdit;
        }
        #endregion

        #region Valid edits
        /// <summary>
        /// The four patterns are chosen by AllowNegative and SupportLargeValues. These are plain
        /// properties, so changing them after typing starts affects only later keystrokes and
        /// pastes.
        /// </summary>
        private Regex ValidRegex
        {
            get
            {
                if (!this.AllowNegative)
                {
                    if (!this.SupportLargeValues)
                        return _EDIT;
                    else
                        return _EDITLarge;
                }
                else
                {
                    if (!this.SupportLargeValues)
                        return _EDITNeg;
                    else
                        return _EDITNegLarge;
                }
            }
        }

        /// <summary>
        /// SupportLargeValues (boolean)
        /// </summary>
        public bool SupportLargeValues { get; set; }

        /// <summary>
        /// AllowNegative
        /// </summary>
        public bool AllowNegative { get; set; }
        #endregion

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
        /// IsNullable (boolean)
        /// </summary>
        public bool IsNullable
        {
            get { return (bool)GetValue(IsNullableProperty); }
            set { SetValue(IsNullableProperty, value); }
        }
        #endregion

        #region IsValid
        /// <summary>
        /// IsValid (boolean)
        /// </summary>
        public bool IsValid
        {
            get { return _valid; }
        }
        #endregion

        private string _errormsg = "";

        #region ErrorDescription
        /// <summary>
        /// ErrorDescription (read only string) message indicating whose control is invalid
        /// </summary>
        public string ErrorDescription
        {
            get { return _errormsg; }
        }
        #endregion

        #region DurationText event handlers
        /// <summary>
        /// DurationText_LostFocus event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void DurationText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A blank box is accepted as null only when IsNullable is set; otherwise the blank
                // goes to the parser.
                if (string.IsNullOrWhiteSpace(this.DurationText.Text) && this.IsNullable)
                {
                    this.NullableValue = null;
                    _valid = true;
                    return;
                }
                // This setter writes Value twice, and each write rewrites the text through
                // OnValueChanged before the final format below.
                this.Value = VMTools.StrToDuration(this.DurationText.Text, this.SupportLargeValues, this.AllowNegative);
                this.NullableValue = this.Value;

                _valid = true;

                // The final format takes AllowNegative as its second argument, while
                // OnValueChanged passes false.
                this.DurationText.Text = this.NullableValue.HasValue ? VMTools.DurationToStr(this.Value, this.AllowNegative) : string.Empty;
            }
            catch (System.ApplicationException)
            {
                _valid = false;
                this.DurationText.Text = "";
            }
        }

        /// <summary>
        /// DurationText_PreviewTextInput event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void DurationText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            if (t.IsReadOnly)
                return;

            string text = t.Text;
            int pos = t.CaretIndex;

            // The keystroke is tested against the text as it would look after the selection is
            // replaced.
            if (t.SelectionLength > 0) // replace selected text
                text = text.Remove(t.SelectionStart, t.SelectionLength);

            string newtext;

            // if already colon in string and we edit before it then overwrite
            // note: if at end of text then insert rather than overwrite
            if (text.Contains(":") && pos > text.IndexOf(':') && text.Length > pos)
                newtext = text.Remove(pos, 1).Insert(pos, e.Text);
            else
                newtext = text.Insert(pos, e.Text);

            // Overwriting removes one character and inserts one, so the caret moves forward by one
            // in both modes.
            pos++; // update current position

            // allow user to place cursor anywhere and type comma 
            if (newtext == ":" || newtext == "," || newtext == ".")
            {
                t.Text = "0";
                pos = 2;
                newtext = newtext.Insert(0, "0");
            }

            // The keystroke is always marked handled; the box changes only through the assignment
            // below, and a non-matching result drops the key.
            e.Handled = true;

            // When the lone-separator case has already written "0" and the result fails to match,
            // that "0" stays in the box.
            if (!this.ValidRegex.IsMatch(newtext))
                return;

            t.Text = newtext;
            t.CaretIndex = pos;
        }

        /// <summary>
        /// DurationText_Pasting event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void DurationText_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // A paste is judged on the clipboard text alone and not on the merged result, so a
                // paste into existing text may pass the check and still give a string that does
                // not match.
                string pastedText = (string)e.DataObject.GetData(typeof(String));

                // regular expression check on whole string
                if (!this.ValidRegex.IsMatch(pastedText))
                    e.CancelCommand();
            }
            else
                e.CancelCommand();
        }

        /// <summary>
        /// DurationText_GotFocus event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void DurationText_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            // Setting the caret first and then selecting all means typing replaces the whole old
            // value.
            t.CaretIndex = t.Text.Length;   // move cursor to the end

            // select all contents
            t.SelectionStart = 0;
            t.SelectionLength = t.Text.Length;
        }

        /// <summary>
        /// DurationText_MouseDoubleClick event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void DurationText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox t = e.Source as TextBox;

            // select all contents
            t.SelectionStart = 0;
            t.SelectionLength = t.Text.Length;
        }

        #endregion
    }
}
