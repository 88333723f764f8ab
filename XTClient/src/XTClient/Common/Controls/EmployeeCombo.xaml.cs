/*
 * A WPF user control that lets the user pick one employee from a combo box of active employees or
 * from a modal search dialog, and exposes the choice as the Value object and as its EmployeeID.
 * Both properties bind two-way. Changing either one selects the combo item with the matching
 * AutoID and raises ValueChanged, and a user selection writes both properties back. Refresh
 * rebuilds the items from VMTools on load and whenever EnableAll changes, so there are no items to
 * match until the control has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using System.Windows;
using System.Windows.Controls;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTClient.Common.Controls {
    /// <summary>
    /// Interaction logic for EmployeeCombo.xaml
    /// </summary>
    public partial class EmployeeCombo {
        public event EventHandler ValueChanged;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(EmployeeData), typeof(EmployeeCombo),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
              (PropertyChangedCallback)OnValueChanged));

        public EmployeeData Value {
            get { return (EmployeeData)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Defaults to -1, the same value the selection handler writes when nothing is selected;
        /// the "all employees" entry uses 0.
        /// </summary>
        public static readonly DependencyProperty EmployeeIDProperty =
            DependencyProperty.Register("EmployeeID", typeof(int), typeof(EmployeeCombo),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
              (PropertyChangedCallback)OnEmployeeIDChanged));

        public int EmployeeID {
            get { return (int)GetValue(EmployeeIDProperty); }
            set { SetValue(EmployeeIDProperty, value); }
        }
        public static readonly DependencyProperty EnableAllProperty =
            DependencyProperty.Register(
                "EnableAll", typeof(bool), typeof(EmployeeCombo), new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.None, (PropertyChangedCallback)OnEnableAllChanged));

        public bool EnableAll {
            get { return (bool)GetValue(EnableAllProperty); }
            set { SetValue(EnableAllProperty, value); }
        }

        protected List<EmployeeData> _employees = new List<EmployeeData>();


        public EmployeeCombo() {
            InitializeComponent();
        }
        public void Refresh() {
            // This is a static Telerik setting, so the two-second type-ahead timeout applies
            // beyond this one control.
            Telerik.Windows.Controls.TextSearch.AutoCompleteTimeout = TimeSpan.FromSeconds(2);
            // Captured before the rebuild because replacing ItemsSource can clear the selection,
            // and the selection handler then sets EmployeeID to -1.
            var id = EmployeeID;
            _employees.Clear();
            _employees = VMTools.Default.ActiveEmployees.Select(em => em.Employee).ToList();
            if (EnableAll) {
                _employees.Insert(0, new EmployeeData { Login = CommonStrings.Strings.Caption_AllEmployees, SurName = CommonStrings.Strings.Caption_All, FirstName = CommonStrings.Strings.Caption_All, AutoID = 0 });
            }
            // Sorting by Login places the "all" entry by its caption text, so it does not
            // necessarily stay first.
            comboEmployees.ItemsSource = _employees.OrderBy(e => e.Login).Select(em => new UIEmployee(em));
            // Only positive IDs are restored, so a previous choice of the "all" entry (0) or no
            // choice (-1) leaves the combo unselected.
            if (id > 0)
                EmployeeID = id;
        }
        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs) {
            var empl = (EmployeeCombo)sender;
            // A null Value leaves the current combo selection as it is and raises no event.
            if (sender == null || eventArgs.NewValue == null) {
                return;
            }
            // Matching is by AutoID, so a different EmployeeData instance with the same ID still
            // selects the right row; if no row matches, the selection stays unchanged but
            // ValueChanged is still raised.
            foreach (var item in empl.comboEmployees.Items) {
                if (((UIEmployee)item).Employee.AutoID == ((EmployeeData)eventArgs.NewValue).AutoID) {
                    empl.comboEmployees.SelectedItem = item;
                    break;
                }
            }
            empl.RaiseValueChanged();
        }
        public static void OnEmployeeIDChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs) {
            var empl = (EmployeeCombo)sender;
            if (sender == null) {
                return;
            }
            foreach (var item in empl.comboEmployees.Items) {
                if (((UIEmployee)item).Employee.AutoID == (int)eventArgs.NewValue) {
                    empl.comboEmployees.SelectedItem = item;
                    break;
                }
            }
            empl.RaiseValueChanged();
        }
        public static void OnEnableAllChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs) {
            var empl = sender as EmployeeCombo;
            if (empl == null) {
                return;
            }
            empl.Refresh();
        }
        protected void RaiseValueChanged() {
            if (ValueChanged != null) {
                ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Both properties are written here, and their callbacks find the item that is already
        /// selected.
        /// </summary>
        private void comboEmployees_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                this.Value = ((UIEmployee)e.AddedItems[0]).Employee;
                this.EmployeeID = ((UIEmployee)e.AddedItems[0]).Employee.AutoID;
            } else {
                this.Value = null;
                this.EmployeeID = -1;
            }
        }

        /// <summary>
        /// The dialog receives the unsorted raw list, including the "all" entry when EnableAll is
        /// set; Show blocks until it closes, and a cancel returns null, which leaves Value
        /// unchanged.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e) {
            var dlg = new EmployeeSelect();
            dlg.Show(_employees.Select(em => new UIEmployee(em)));
            var res = dlg.SelectedEmployee?.Employee;
            if (res != null) {
                this.Value = res;
                this.RaiseValueChanged();
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Skipped in the designer so that no employee list is loaded there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;
            Refresh();
        }
    }

}
