/*
 * Dialog that shows, edits or creates a single cost held in a UICost. The Show methods set
 * read-only state and mode, then open the window modally. On OK, the gross cost is derived from
 * the net cost and the category offset, and the net amount is checked against the node's free
 * budget. Data annotations are then validated before DialogResult is set to true. Each activation
 * shows or hides field pairs according to the current cost column access.
 */
namespace XTDesktop.Windows {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using DalteRen.DataContracts;
    using XTViewModel;

    public partial class CostWindow : Window {
        private UICost _uiCost;
        /// <summary>
        /// False for create and read-only; when true, only the change in net cost is checked
        /// against the free budget.
        /// </summary>
        private bool EditMode;
        /// <summary>
        /// Net cost at the moment editing started, the baseline for that change.
        /// </summary>
        private decimal _editOldNetcost;

        public CostWindow() {
            InitializeComponent();
        }

        public void ShowReadOnly(UICost cost) {
            cost.IsReadOnly = true;
            DataContext = _uiCost = cost;
            ShowDialog();
        }

        public void ShowEdit(UICost cost) {
            cost.IsReadOnly = false;
            DataContext = _uiCost = cost;
            EditMode = true;
            _editOldNetcost = cost.NetCost;
            ShowDialog();
        }

        public void ShowCreate(UICost cost) {
            cost.IsReadOnly = false;
            // A new cost defaults to today's UTC date and the current user as employee.
            cost.Cost.Date = DateTime.UtcNow.Date;
            cost.Cost.EmployeeID = VMTools.Default.UserID;
            DataContext = _uiCost = cost;
            EditMode = false;
            ShowDialog();
        }

        private void comboCategories_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // An edit from 100 to 150 requests 50, and lowering a cost gives a negative request
            // that always passes the budget check; a new cost requests its full net amount.
            decimal requested = EditMode ? _uiCost.Cost.NetCost - _editOldNetcost : _uiCost.NetCost;
            // Gross is net times one plus the category offset, so net 100 with offset 0.2 gives
            // 120, and without a category gross equals net; it is written before the checks below,
            // so it changes even if OK is rejected.
            _uiCost.Cost.GrossCost = _uiCost.Cost.Category == null
                ? _uiCost.Cost.NetCost
                : _uiCost.Cost.NetCost * (1m + _uiCost.Cost.Category.Offset);

            // Exceeding the free net cost keeps the dialog open without setting DialogResult.
            if (requested > _uiCost.UINode.ListData.FreeNetCost) {
                MessageBox.Show(CommonStrings.Strings.Error_NetCostExceeded, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var cost = ((UICost)DataContext).Cost;
            if (!Validator.TryValidateObject(cost, new ValidationContext(cost), results, true)) {
                MessageBox.Show(string.Join("\n", results), CommonStrings.Strings.Caption_ValidationError);
                e.Handled = true;
                return;
            }
            DialogResult = true;
        }

        private void DefineColumns() {
            AccessEntityData columns = VMTools.Default.Columns.CostColumns;
            // Each label and field pair follows the Enabled flag of its column ID; Hidden rather
            // than Collapsed keeps the layout space, so the remaining fields do not move.
            edtDate.Visibility = lblDate.Visibility = columns.GetColumnByID(3).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblCategory.Visibility = comboCategories.Visibility = columns.GetColumnByID(4).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblResponsible.Visibility = cboResponsible.Visibility = columns.GetColumnByID(2).Enabled ? Visibility.Visible : Visibility.Hidden;
            edtNetCost.Visibility = lblNet.Visibility = columns.GetColumnByID(5).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblGross.Visibility = edtGrossCost.Visibility = columns.GetColumnByID(6).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblDesciption.Visibility = edtDescription.Visibility = columns.GetColumnByID(7).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblMemo.Visibility = edtMemo.Visibility = columns.GetColumnByID(8).Enabled ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Runs on every activation, so access changes take effect whenever the window is
        /// refocused.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e) {
            DefineColumns();
        }
    }
}
