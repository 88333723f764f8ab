/*
 * A user control that shows the employee responsible for something, held as a nullable employee id
 * in the two-way-bound Value. It lets the current user take responsibility, reject it, or mark it
 * for bequeathing. A change to Value looks up the display name in VMTools.Default.EmployeeList,
 * resets the bequeath toggle and recomputes button visibility. A change to IsReadOnly only
 * recomputes visibility. The button handlers write Value, which runs the same change callback and
 * pushes the id back to the binding source.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using XTViewModel;


namespace XTClient.Common.Controls
{
    public partial class ResponsibleEdit : UserControl
    {
        public ResponsibleEdit()
        {
            InitializeComponent();
            // All buttons start hidden, matching the IsReadOnly default of true.
            SetButtonVisibility(true);
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(ResponsibleEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool Bequeath
        {
            get;
            set;
        }

        public void ResetBequeath()
        {
            btnBequathResponsibility.IsChecked = false;
            Bequeath = false;
        }

        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var instance = (ResponsibleEdit)sender;
            if (sender == null) return;

            // Visibility depends on Value compared with the current user, so it is recomputed here
            // with the unchanged IsReadOnly.
            instance.SetButtonVisibility(instance.IsReadOnly);
            instance.edtResponsible.Text =string.Empty;
            // Each new holder clears the bequeath choice, so a toggle set for one holder does not
            // carry over to the next.
            instance.ResetBequeath();
            if (eventArgs.NewValue!=null)
            {
                int? id = (int?)eventArgs.NewValue;
                // SingleOrDefault throws if two employees share an AutoID. An id with no match
                // leaves the text empty.
                var employee = VMTools.Default.EmployeeList.SingleOrDefault(em => em.Employee.AutoID == id.GetValueOrDefault());
                if (employee != null)
                {
                    instance.edtResponsible.Text = employee.Employee.DisplayName;
                }
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ResponsibleEdit), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsReadOnlyChanged));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static void OnIsReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var instance = (ResponsibleEdit)sender;
            if (sender == null) return;

            bool isReadOnly = (bool)eventArgs.NewValue;
            instance.SetButtonVisibility(isReadOnly);
        }

        /// <summary>
        /// With UserID 5 and not read-only: if Value is 5, Take is hidden and Reject and Bequeath
        /// are shown. If Value is 7 or null, Take is shown and the other two are hidden.
        /// </summary>
        protected void SetButtonVisibility(bool isReadOnly)
        {
            if (isReadOnly)
            {
                btnTakeResponsibility.Visibility = btnRejectResponsibility.Visibility= btnBequathResponsibility.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnTakeResponsibility.Visibility =
                  Value == VMTools.Default.UserID ? Visibility.Collapsed : Visibility.Visible;
                btnRejectResponsibility.Visibility = btnBequathResponsibility.Visibility =
                (Value != VMTools.Default.UserID) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void btnTakeResponsibility_Click(object sender, RoutedEventArgs e)
        {
            // Setting Value fires OnValueChanged, which refreshes the name and buttons and clears
            // Bequeath.
            Value = VMTools.Default.UserID;
        }

        private void btnRejectResponsibility_Click(object sender, RoutedEventArgs e)
        {
            Value = null;
        }

        private void btnBequathResponsibility_Click(object sender, RoutedEventArgs e)
        {
            // Bequeath is a plain property with no change notification, so bindings will not see
            // updates; ResetBequeath clears it together with the toggle.
            Bequeath = btnBequathResponsibility.IsChecked.GetValueOrDefault();
        }
    }
}
