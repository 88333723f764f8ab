/*
 * Drives a WPF window that edits, adds or displays one employee record bound through its
 * DataContext. The caller picks one entry point. StartEdit keeps a clone of the record, so Cancel,
 * or closing without OK, can put it back. StartAdd starts from a new wage list. ShowReadOnly loads
 * wages from the backend, locks the inputs and shows the window itself. Field visibility follows
 * the staff column rights: StartEdit and StartAdd apply them, and Loaded applies them again unless
 * the read-only view shows the user's own record. OK validates the record, then passes it and the
 * wage list to an optional handler that decides whether the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XTViewModel;
using DalteRen.Shared;
using DalteRen.DataContracts;
using XTClient.Common;
using XtUi.Common;
using Microsoft.VisualBasic;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaction logic for EmployeeEditWindow.xaml
    /// </summary>
    public partial class EmployeeEditWindow
    {
        public static RoutedCommand commandEditHoursAccount = new RoutedCommand();
        public static RoutedCommand GroupAddCommand = new RoutedCommand();
        public static RoutedCommand GroupRemoveCommand = new RoutedCommand();

        /// <summary>
        /// StartEdit sets this to true and StartAdd sets it to false; ShowReadOnly leaves it
        /// unchanged.
        /// </summary>
        protected bool EditMode = true;
        protected bool ReadOnly;

        private void commandEditHoursAccount_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Only users with accountancy access can open the hours account editor.
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandEditHoursAccount_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            var editHoursAccount = new EmployeeHoursAccout();
            var employee = DataContext as UIEmployee;
            editHoursAccount.Owner = this;
            // Only a result of true counts as saved; any other result leaves the view as it was.
            if (editHoursAccount.StartEdit(employee.Employee) == true)
            {
                // Datenupdate für die komplette View durchführen.
                DataContext = null;
                // Clearing and then restoring DataContext makes every binding read the employee
                // again, so values changed by the dialog appear.
                DataContext = employee;
            }
        }

        /// <summary>
        /// Create a new Instance of the <see cref="EmployeeEditWindow"/> Class.
        /// </summary>
        /// <param name="okHandler">
        /// Gets or sets the Function to the Method that will be invoked when the User wants to save his Changes.
        /// </param>
        public EmployeeEditWindow(Func<EmployeeData, WageList, bool> okHandler = null)
        {
            // btnOK_Click uses this handler; with null, OK closes the window as soon as validation
            // passes.
            _okHandler = okHandler;

            InitializeComponent();
        }

        protected void DefineColumns()
        {
            // Each label and its editor share one visibility, taken from whether the staff column
            // with that ID is enabled. Hidden rather than Collapsed keeps the empty space, so the
            // surrounding layout does not shift.
            var employeeColumns = VMTools.Default.Columns.StaffColumns;
            lblBusinessFax.Visibility = edtBusinessFax.Visibility = employeeColumns.GetColumnByID(9).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblBusinessMail.Visibility = edtBusinessMail.Visibility = employeeColumns.GetColumnByID(19).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblBusinessPhone.Visibility = edtBusinessPhone.Visibility = employeeColumns.GetColumnByID(7).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblFirstName.Visibility = edtFirstName.Visibility = employeeColumns.GetColumnByID(3).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblHoursPerDay.Visibility = edtHoursPerDay.Visibility = employeeColumns.GetColumnByID(14).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblInitial.Visibility = edtInitial.Visibility = employeeColumns.GetColumnByID(22).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblOvertimeAccount.Visibility = edtOvertimeAccount.Visibility = employeeColumns.GetColumnByID(18).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblOvertimeDate.Visibility = edtOvertimeDate.Visibility = employeeColumns.GetColumnByID(28).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivateMailAdr.Visibility = edtPrivateMailAdr.Visibility = employeeColumns.GetColumnByID(11).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivateMobile.Visibility = edtPrivateMobile.Visibility = employeeColumns.GetColumnByID(12).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivatePhone.Visibility = edtPrivatePohne.Visibility = employeeColumns.GetColumnByID(8).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivatePlace.Visibility = edtPrivatePlace.Visibility = employeeColumns.GetColumnByID(6).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivatePostal.Visibility = edtPrivatePostal.Visibility = employeeColumns.GetColumnByID(5).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblPrivateStreet.Visibility = edtPrivateStreet.Visibility = employeeColumns.GetColumnByID(4).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblSurName.Visibility = edtSurName.Visibility = employeeColumns.GetColumnByID(2).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblVacationDaysLeft.Visibility = edtVacationDaysLeft.Visibility = employeeColumns.GetColumnByID(16).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblVacationDaysPA.Visibility = edtVacationDaysPA.Visibility = employeeColumns.GetColumnByID(15).Enabled ? Visibility.Visible : Visibility.Hidden;
            // The wage label, the wage list control and the internal wage editor all follow the
            // same column.
            lblWageIntern.Visibility = ctlWages.Visibility = edtWageIntern.Visibility = employeeColumns.GetColumnByID(13).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblDepartment.Visibility = edtDepartment.Visibility = employeeColumns.GetColumnByID(20).Enabled ? Visibility.Visible : Visibility.Hidden;
            // These elements have no separate label, so each one is switched as a whole.
            panelRemark.Visibility = employeeColumns.GetColumnByID(21).Enabled ? Visibility.Visible : Visibility.Hidden;
            chkAlwaysXTPassword.Visibility = employeeColumns.GetColumnByID(29).Enabled ? Visibility.Visible : Visibility.Hidden;
            chkArchive.Visibility = employeeColumns.GetColumnByID(23).Enabled ? Visibility.Visible : Visibility.Hidden;
            panelGroups.Visibility = employeeColumns.GetColumnByID(42).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblBirthDate.Visibility = edtBirthDate.Visibility = employeeColumns.GetColumnByID(17).Enabled ? Visibility.Visible : Visibility.Hidden;
        }

        protected void Init()
        {
            DefineColumns();
        }

        /// <summary>
        /// Starts the Editing of a Employee.
        /// </summary>
        /// <param name="employee">The Employee that should be edited.</param>
        /// <param name="wages">The Wages of the current Employee.</param>
        public void StartEdit(UIEmployee employee, WageList wages)
        {
            EditMode = true;
            DataContext = employee;
            Title = $"{CommonStrings.Strings.Header_EmployeeEdit} {employee.Employee.SurName}, {employee.Employee.FirstName}";
            ctlWages.Value = wages;

            // The grid is bound straight to the employee's group collection; the group commands
            // rebind it after each change.
            grdGroups.ItemsSource = employee.Groups;

            // The clone is the restore point used by btnCancel_Click and Window_Closed. It is
            // taken before any edit reaches the bound record.
            _originalData = employee.Employee.Clone();
            Init();
        }

        /// <summary>
        /// Starts the Adding of a new Employee.
        /// </summary>
        public void StartAdd(UIEmployee employee)
        {
            EditMode = false;
            DataContext = employee;
            Title = CommonStrings.Strings.Caption_AddEmployee;
            // StartAdd sets no clone, so Window_Closed leaves a new record as entered.
            ctlWages.Value = new WageList();
            // Collapsed, unlike the Hidden fields above, so the archive section also gives up its
            // space.
            grdArchive.Visibility = Visibility.Collapsed;

            Init();
        }

        EmployeeData _originalData;

        // Set when the read-only window shows the current user's own record.
        private bool _showOwnData;

        /// <summary>
        /// Start the Windows in ReadOnly-Mode
        /// </summary>
        /// <param name="employee">The Employee that should be showen.</param>
        public void ShowReadOnly(EmployeeData employee)
        {
            Title = $"{employee.SurName}, {employee.FirstName}";
            DataContext = new UIEmployee(employee);

            /* Load additional data (like wages, ...) via backendmethods here. */

            var lists = new EmployeeLists();

            if (VMTools.Default.Columns.StaffColumns.HasReadAccess)
            {
                // Wages are fetched by the employee's AutoID only when the user has read access;
                // otherwise the freshly created EmployeeLists is used and no backend call is made.
                lists = CurrentBackend.CurrentServer.Instance(0).EmployeeMethods.GetEmployeeLists(employee.AutoID);
            }
            
            ctlWages.Value = new WageList(lists.Wages);

            // Every TextBox under rootCtl becomes read-only. The editors below are set one by one
            // in addition to this sweep.
            foreach (var textbox in UITools.FindVisualChildren<TextBox>(rootCtl))
            {
                textbox.IsReadOnly = true;
            }

            edtOvertimeAccount.IsReadOnly = true;
            edtOvertimeDate.IsReadOnly = true;
            edtBirthDate.IsReadOnly = true;
            chkArchive.IsEnabled = false;
            btnChangeHoursAccount.IsEnabled = false;
            // The read-only view has no save or revert path, so both buttons are removed.
            btnOK.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Collapsed;

            // Shown modeless, so the caller is not blocked. The visibility changes below apply to
            // the window that is already shown.
            Show();
            Activate();

            // Check if this ReadOnlyEmployee is the User using XT.
            if (employee.AutoID == VMTools.Default.UserID)
            { // If the Employee is the User using XT, then he should see all of his Contactdata.
                // This flag stops Window_Loaded from running DefineColumns again and hiding the
                // fields forced visible below.
                _showOwnData = true;
                // The column rights still decide every field not listed below.
                DefineColumns();
                lblBusinessFax.Visibility = edtBusinessFax.Visibility = Visibility.Visible;
                lblBusinessMail.Visibility = edtBusinessMail.Visibility = Visibility.Visible;
                lblBusinessPhone.Visibility = edtBusinessPhone.Visibility = Visibility.Visible;
                lblFirstName.Visibility = edtFirstName.Visibility = Visibility.Visible;
                lblHoursPerDay.Visibility = edtHoursPerDay.Visibility = Visibility.Visible;
                lblInitial.Visibility = edtInitial.Visibility = Visibility.Visible;
                lblOvertimeAccount.Visibility = edtOvertimeAccount.Visibility = Visibility.Visible;
                lblOvertimeDate.Visibility = edtOvertimeDate.Visibility = Visibility.Visible;
                lblPrivateMailAdr.Visibility = edtPrivateMailAdr.Visibility = Visibility.Visible;
                lblPrivateMobile.Visibility = edtPrivateMobile.Visibility = Visibility.Visible;
                lblPrivatePhone.Visibility = edtPrivatePohne.Visibility = Visibility.Visible;
                lblPrivatePlace.Visibility = edtPrivatePlace.Visibility = Visibility.Visible;
                lblPrivatePostal.Visibility = edtPrivatePostal.Visibility = Visibility.Visible;
                lblPrivateStreet.Visibility = edtPrivateStreet.Visibility = Visibility.Visible;
                lblSurName.Visibility = edtSurName.Visibility = Visibility.Visible;
                lblVacationDaysLeft.Visibility = edtVacationDaysLeft.Visibility = Visibility.Visible;
                lblVacationDaysPA.Visibility = edtVacationDaysPA.Visibility = Visibility.Visible;
                lblBirthDate.Visibility = edtBirthDate.Visibility = Visibility.Visible;

                edtRemark.Visibility = Visibility.Visible;
                chkArchive.Visibility = Visibility.Visible;
            }

            // The wage control is locked for every read-only view, whether or not the record is
            // the user's own.
            ctlWages.IsReadOnly = true;
        }

        /// <summary>
        /// Reads and writes the wage control's current list. btnOK_Click passes it to the save
        /// handler.
        /// </summary>
        public WageList wageList
        {
            get
            {
                return ctlWages.Value;
            }
            set
            {
                ctlWages.Value = value;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing an edit with the window's close button drops the edits as Cancel does.
            if (DialogResult != true && _originalData != null)
                (DataContext as UIEmployee).Employee = _originalData;
            // Clearing DataContext detaches the bindings from the employee once the window has
            // closed.
            DataContext = null;
        }

        private Func<EmployeeData, WageList, bool> _okHandler;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var employee = DataContext as UIEmployee;
            if (employee != null)
            {
                ICollection<System.ComponentModel.DataAnnotations.ValidationResult> valResults;

                // Failed validation shows the results against EmployeeData's properties and keeps
                // the window open.
                if (!VMTools.TryValidate(employee, out valResults))
                {
                    UITools.DisplayValidationResults(valResults, typeof(EmployeeData));
                    return;
                }

                // A null handler counts as approval. A handler that returns false keeps the window
                // open so the user can correct the data.
                if (_okHandler?.Invoke(employee.Employee, wageList) ?? true)
                {
                    // DialogResult true also tells Window_Closed not to revert the edits.
                    DialogResult = true;
                    Close();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs again when the window loads, after the calls made through Init. The last call
            // decides the visibility. The user's own record keeps all of its fields visible.
            if (!_showOwnData)
            {
                DefineColumns();
            }
        }

        /// <summary>
        /// Puts back the clone taken in StartEdit, replacing everything edited in the bound record.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as UIEmployee).Employee = _originalData;
        }

        private void GroupAddCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Adding groups needs edit rights on the staff columns.
            args.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess;
        }

        private void GroupAddExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Each group picked in the selection dialog is added through its underlying Group.
            foreach (UIGroup group in UITools.SelectGroups())
            {
                (DataContext as UIEmployee).AddGroup(group.Group);
            }
            // Setting ItemsSource to null and binding it again forces the grid to read the Groups
            // collection anew.
            grdGroups.ItemsSource = null;
            grdGroups.ItemsSource = (DataContext as UIEmployee).Groups;
        }

        private void GroupRemoveCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Removal also needs a selected GroupData; the null-conditional yields false while
            // grdGroups does not exist yet.
            args.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess && grdGroups?.SelectedItem is GroupData;
        }

        private void GroupRemoveExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Every selected row is removed, not only the one that enabled the command.
            foreach (GroupData group in
                from object item
                in grdGroups.SelectedItems
                    select item as GroupData)
            {
                (DataContext as UIEmployee).RemoveGroup(group);
            }
            // The grid is rebound in the same way as after adding, so removed groups disappear
            // from it.
            grdGroups.ItemsSource = null;
            grdGroups.ItemsSource = (DataContext as UIEmployee).Groups;
        }
    }
}
