/*
 * Edits or creates a package node in a dialog. StartEdit or StartCreate binds a UINode as
 * DataContext, shows or hides fields from the package column settings, and enables each control
 * from the node's edit rules. While the dialog is open, the employee commands change the node's
 * employee list in place. The OK button validates every wage and then the package, and only on
 * success copies the radio-button bill types and the wage list back into the node before closing
 * with DialogResult true.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonStrings;
using XTClient.Common.Controls;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using DalteRen.Shared;
using XTViewModel;
using XtUi.Common;
using XTViewModel.Enums;


namespace XTDesktop.Windows
{
    ///<summary>
    /// Interaction logic for PackageWindow.xaml
    ///</summary>
    public partial class PackageWindow
    {
        public PackageWindow()
        {
            InitializeComponent();
            // Both StartEdit and StartCreate set this again, so this constructor value only lasts
            // until one of them is called.
            EditMode = false;
        }

        public bool EditMode
        {
            get; set;
        }



        #region Edit/Create
        /// <summary>
        /// Call order matters: DataContext must be set first, because DefineColumns, SetBillTypes
        /// and SetEditables all read or cast it. SetBillTypes runs before SetEditables, so the
        /// stored bill types are checked even on buttons that are then disabled.
        /// </summary>
        public void StartEdit(UINode packageToEdit)
        {
            EditMode = true;
            DataContext = packageToEdit;

            // Written with an explicit this because DefineColumns and SetBillTypes are protected
            // instance methods.
            this.DefineColumns();
            this.SetBillTypes();

            SetEditables();
            Title = Strings.Header_EditNode;

            // The list shows the node's own collection, so the add, remove and inherit commands
            // change ListData directly and need no write-back in EndEdit.
            lstEmployees.ItemsSource = packageToEdit.ListData.Employees;
            // The wage control gets a WageList built from the node's wages, and EndEdit assigns
            // ctlWages.Value back to the node only when OK succeeds.
            ctlWages.Value = new WageList(packageToEdit.ListData.Wages);
        }

        /// <summary>
        /// Unlike StartEdit, this does not call SetBillTypes, so no radio button is checked from
        /// the package. If the user checks none, EndEdit leaves both bill types on the package
        /// unchanged.
        /// </summary>
        public void StartCreate(UINode newPackage)
        {
            EditMode = false;
            DataContext = newPackage;

            this.DefineColumns();

            SetEditables();
            Title = Strings.Header_CreateNode;

            lstEmployees.ItemsSource = newPackage.ListData.Employees;
            ctlWages.Value = new WageList(newPackage.ListData.Wages);
        }

        /// <summary>
        /// Casts DataContext without a null check, so a UINode must already be bound. Each radio
        /// group is enabled or disabled as a whole by a single rule on the node.
        /// </summary>
        private void SetEditables()
        {
            var node = (UINode) DataContext;

            // A disabled bill-type button is also ignored by EndEdit, so locking these buttons
            // also stops that bill type from being written.
            rdbHoursBilltypeCredit.IsEnabled = node.AllowEditHoursBilltype();
            rdbHoursBilltypeMixed.IsEnabled = node.AllowEditHoursBilltype();
            rdbHoursBilltypeNone.IsEnabled = node.AllowEditHoursBilltype();
            rdbHoursBilltypeOffered.IsEnabled = node.AllowEditHoursBilltype();

            rdbCostBilltypeCredit.IsEnabled = node.AllowEditCostBilltype();
            rdbCostBilltypeMixed.IsEnabled = node.AllowEditCostBilltype();
            rdbCostBilltypeNone.IsEnabled = node.AllowEditCostBilltype();
            rdbCostBilltypeOffered.IsEnabled = node.AllowEditCostBilltype();


            edtOfferedHours.IsEnabled = node.AllowEditOfferedHours();
            edtOfferedCost.IsEnabled = node.AllowEditOfferedCost();

            edtCalculatedHours.IsEnabled = node.AllowEditCalculatedHours();
            edtCalculatedCost.IsEnabled = node.AllowEditCalculatedCost();
        }


        /// <summary>
        /// Maps each PackageColumns entry to its control by looking it up by numeric ID in the
        /// column accessor. Hidden, unlike Collapsed, keeps the control's layout space, so the
        /// dialog keeps its shape when columns are turned off.
        /// </summary>
        protected void DefineColumns()
        {
            var accessor = VMTools.Default.Columns.PackageColumns;

            edtClient.Visibility = accessor.GetColumnByID((int)PackageColumns.Client).Enabled
                                                ? Visibility.Visible
                                                : Visibility.Hidden;
            edtStartDate.Visibility = accessor.GetColumnByID((int) PackageColumns.StartDate).Enabled
                                                  ? Visibility.Visible
                                                  : Visibility.Hidden;
            edtTargetDate.Visibility = accessor.GetColumnByID((int) PackageColumns.DueDate).Enabled
                                                 ? Visibility.Visible
                                                 : Visibility.Hidden;
            edtDescription.Visibility = accessor.GetColumnByID((int) PackageColumns.Description).Enabled
                                           ? Visibility.Visible
                                           : Visibility.Hidden;

            edtCalculatedHours.Visibility = accessor.GetColumnByID((int) PackageColumns.CalculatedHours).Enabled
                                     ? Visibility.Visible
                                     : Visibility.Hidden;
            edtCalculatedCost.Visibility = accessor.GetColumnByID((int) PackageColumns.CalculatedFee).Enabled
                                                   ? Visibility.Visible
                                                   : Visibility.Hidden;

            edtOfferedHours.Visibility = accessor.GetColumnByID((int) PackageColumns.OfferedHours).Enabled
                                             ? Visibility.Visible
                                             : Visibility.Hidden;
            edtOfferedCost.Visibility = accessor.GetColumnByID((int) PackageColumns.OfferedFee).Enabled
                                            ? Visibility.Visible
                                            : Visibility.Hidden;


            edtDebitHours.Visibility = accessor.GetColumnByID((int) PackageColumns.DebitHours).Enabled
                                           ? Visibility.Visible
                                           : Visibility.Hidden;
            edtDebitCost.Visibility = accessor.GetColumnByID((int) PackageColumns.DebitValue).Enabled
                                          ? Visibility.Visible
                                          : Visibility.Hidden;


            edtCreditHours.Visibility = accessor.GetColumnByID((int) PackageColumns.CreditHours).Enabled
                                            ? Visibility.Visible
                                            : Visibility.Hidden;
            edtCreditCost.Visibility = accessor.GetColumnByID((int) PackageColumns.CreditValue).Enabled
                                           ? Visibility.Visible
                                           : Visibility.Hidden;


            edtPreparedHours.Visibility = accessor.GetColumnByID((int) PackageColumns.PreparedHours).Enabled
                                              ? Visibility.Visible
                                              : Visibility.Hidden;
            edtPreparedCost.Visibility = accessor.GetColumnByID((int) PackageColumns.PreparedValue).Enabled
                                             ? Visibility.Visible
                                             : Visibility.Hidden;


            edtBilledHours.Visibility = accessor.GetColumnByID((int) PackageColumns.BilledHours).Enabled
                                            ? Visibility.Visible
                                            : Visibility.Hidden;
            edtBilledCost.Visibility = accessor.GetColumnByID((int) PackageColumns.BilledValue).Enabled
                                           ? Visibility.Visible
                                           : Visibility.Hidden;

            // One Billtype column setting controls all four hours bill-type buttons. Chained
            // assignment gives every button the same Visibility.
            if (accessor.GetColumnByID((int) PackageColumns.Billtype).Enabled)
            {
                rdbHoursBilltypeCredit.Visibility =
                rdbHoursBilltypeMixed.Visibility =
                rdbHoursBilltypeNone.Visibility =
                rdbHoursBilltypeOffered.Visibility = Visibility.Visible;
            }
            else
            {
                rdbHoursBilltypeCredit.Visibility =
                rdbHoursBilltypeMixed.Visibility =
                rdbHoursBilltypeNone.Visibility =
                rdbHoursBilltypeOffered.Visibility = Visibility.Hidden;

            }

            // CostBilltype is a separate column, so the cost radio group can be shown while the
            // hours group is hidden, or the other way round.
            if (accessor.GetColumnByID((int)PackageColumns.CostBilltype).Enabled)
            {
                rdbCostBilltypeCredit.Visibility =
                rdbCostBilltypeMixed.Visibility =
                rdbCostBilltypeNone.Visibility =
                rdbCostBilltypeOffered.Visibility = Visibility.Visible;
            }
            else
            {
                rdbCostBilltypeCredit.Visibility =
                rdbCostBilltypeMixed.Visibility =
                rdbCostBilltypeNone.Visibility =
                rdbCostBilltypeOffered.Visibility = Visibility.Hidden;

            }

            chkCostCreditLock.Visibility = accessor.GetColumnByID((int) PackageColumns.CostCreditLock).Enabled
                                                   ? Visibility.Visible
                                                   : Visibility.Hidden;
            chkCostDebitLock.Visibility = accessor.GetColumnByID((int) PackageColumns.CostDebitLock).Enabled
                                              ? Visibility.Visible
                                              : Visibility.Hidden;

            chkHoursCreditLock.Visibility = accessor.GetColumnByID((int) PackageColumns.HoursCreditLock).Enabled
                                                ? Visibility.Visible
                                                : Visibility.Hidden;
            chkHoursDebitLock.Visibility = accessor.GetColumnByID((int) PackageColumns.HoursDebitLock).Enabled
                                               ? Visibility.Visible
                                               : Visibility.Hidden;


          
            ctlEmployees.Visibility = accessor.GetColumnByID((int)PackageColumns.Employees).Enabled
                                          ? Visibility.Visible
                                          : Visibility.Hidden;
        }

        /// <summary>
        /// Turns the package's two stored bill types into checked radio buttons. Any value not
        /// listed, including None, falls to the default branch and checks the None button.
        /// </summary>
        protected void SetBillTypes()
        {
            switch (((UINode) DataContext).Package.Billtype)
            {
                case BillType.Credit:
                    rdbHoursBilltypeCredit.IsChecked = true;
                    break;
                case BillType.Offered:
                    rdbHoursBilltypeOffered.IsChecked = true;
                    break;
                case BillType.Mixed:
                    rdbHoursBilltypeMixed.IsChecked = true;
                    break;
                case BillType.None:
                default:
                    rdbHoursBilltypeNone.IsChecked = true;
                    break;
            }


            switch (((UINode) DataContext).Package.CostBilltype)
            {
                case BillType.Credit:
                    rdbCostBilltypeCredit.IsChecked = true;
                    break;
                case BillType.Offered:
                    rdbCostBilltypeOffered.IsChecked = true;
                    break;
                case BillType.Mixed:
                    rdbCostBilltypeMixed.IsChecked = true;
                    break;
                case BillType.None:
                default:
                    rdbCostBilltypeNone.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Reads the radio buttons back into the package. A bill type changes only for a button
        /// that is both checked and enabled. IsChecked is nullable because a WPF toggle can be
        /// indeterminate, so null is treated as unchecked. If several buttons in a group were
        /// checked, the later test wins: Credit, then Offered, then None, then Mixed.
        /// </summary>
        protected void EndEdit()
        {
            var node = (UINode)DataContext;
            PackageData package = node.Package;

            if (rdbCostBilltypeCredit.IsChecked != null && (rdbCostBilltypeCredit.IsChecked.Value && rdbCostBilltypeCredit.IsEnabled))
            {
                package.CostBilltype = BillType.Credit;
            }
            if (rdbCostBilltypeOffered.IsChecked != null && (rdbCostBilltypeOffered.IsChecked.Value && rdbCostBilltypeOffered.IsEnabled))
            {
                package.CostBilltype = BillType.Offered;
            }
            if (rdbCostBilltypeNone.IsChecked != null && (rdbCostBilltypeNone.IsChecked.Value && rdbCostBilltypeNone.IsEnabled))
            {
                package.CostBilltype = BillType.None;
            }
            if (rdbCostBilltypeMixed.IsChecked != null && (rdbCostBilltypeMixed.IsChecked.Value && rdbCostBilltypeMixed.IsEnabled))
            {
                package.CostBilltype = BillType.Mixed;
            }


            // The hours group follows the same pattern, but writes Billtype instead of
            // CostBilltype.
            if (rdbHoursBilltypeCredit.IsChecked != null && (rdbHoursBilltypeCredit.IsChecked.Value && rdbHoursBilltypeCredit.IsEnabled))
            {
                package.Billtype = BillType.Credit;
            }
            if (rdbHoursBilltypeOffered.IsChecked != null && (rdbHoursBilltypeOffered.IsChecked.Value && rdbHoursBilltypeOffered.IsEnabled))
            {
                package.Billtype = BillType.Offered;
            }
            if (rdbHoursBilltypeNone.IsChecked != null && (rdbHoursBilltypeNone.IsChecked.Value && rdbHoursBilltypeNone.IsEnabled))
            {
                package.Billtype = BillType.None;
            }
            if (rdbHoursBilltypeMixed.IsChecked != null && (rdbHoursBilltypeMixed.IsChecked.Value && rdbHoursBilltypeMixed.IsEnabled))
            {
                package.Billtype = BillType.Mixed;
            }

            // Runs only after btnOK_Click has validated these same wage objects.
            node.ListData.Wages = ctlWages.Value;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// A static routed command, shared by every window instance. The command bindings connect
        /// it to RemoveEmployeeExecuted.
        /// </summary>
        public static RoutedCommand RemoveEmployeeCommand = new RoutedCommand();
        private void RemoveEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no selection, or a selected item that is not EmployeeData, nothing is removed.
            var obj = lstEmployees.SelectedItem as EmployeeData;
            if (obj == null)
                return;
            var node = (UINode)DataContext;
            node.ListData.Employees.Remove(obj);
            // Refresh makes the list re-read its source. The list then shows the change whether or
            // not the collection raises change notifications.
            lstEmployees.Items.Refresh();
        }

        public static RoutedCommand AddEmployeeCommand = new RoutedCommand();
        private void AddEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the employee picker and keeps each chosen entry's Employee. The picker also
            // sets BequeathNewEmployees through its out parameter.
            var selectedEmployees = UITools.SelectEmployeesExt(out BequeathNewEmployees)
                .Select(em => em.Employee);

            if (selectedEmployees != null)
            {
                var node = (UINode) DataContext;
                foreach (EmployeeData employee in selectedEmployees)
                {
                    // Employees are matched by AutoID, not by reference. Picking someone already
                    // in the list, even as another object, adds no duplicate.
                    if (!node.ListData.Employees.Any(emp => emp.AutoID == employee.AutoID))
                        node.ListData.Employees.Add(employee);
                }
            }
            lstEmployees.Items.Refresh();
        }


        public static RoutedCommand InheritEmployeesCommand = new RoutedCommand();

        /// <summary>
        /// Written only by AddEmployeeExecuted from the picker's out value, and public so callers
        /// can read it after the dialog closes.
        /// </summary>
        public bool BequeathNewEmployees;

        /// <summary>
        /// Only ever sets CanExecute to true. When DataContext is null or the node is the root, the
        /// WPF default of false holds, so the command is disabled.
        /// </summary>
        private void InheritEmployeesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var node = (UINode) DataContext;
            if(node != null && !node.isRoot)
                e.CanExecute = true;
        }


        private void InheritEmployeesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var node = (UINode) DataContext;
            if(node != null && node.Parent != null) // bereits abgefragt in "InheritEmployeesCanExecute" - daher wird hier nur gehandelt
            {
                // Copies the parent's employees into this node, skipping any AutoID already
                // present, so running the command twice adds nothing new. The EmployeeData objects
                // themselves are added, not copies.
                foreach (EmployeeData employee in node.Parent.ListData.Employees)
                {
                    if (!node.ListData.Employees.Any(emp => emp.AutoID == employee.AutoID))
                        node.ListData.Employees.Add(employee);
                }                
            }
            lstEmployees.Items.Refresh();
        }

        /// <summary>
        /// On failure, e.Handled is set and the method returns before EndEdit. In that case the
        /// dialog stays open and neither bill types nor wages are written back.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var vrs = new List<ValidationResult>();

            var myPackage = ((UINode) DataContext).Package;
            // The memo, description and caption are cleaned in the package before validation, so
            // validation sees the cleaned strings. This runs even when validation later fails.
            myPackage.Memo = InterfaceTools.RemoveNullFromString(myPackage.Memo);
            myPackage.Description = InterfaceTools.RemoveNullFromString(myPackage.Description);
            myPackage.Caption = InterfaceTools.RemoveNullFromString(myPackage.Caption);

            bool isValid = true;
            var wages = ctlWages.Value;
            foreach (WageData wage in wages)
            {
                // The && isValid comes last, so every wage is validated even after one fails, and
                // all their errors collect in vrs. For example, with three wages where only the
                // second is invalid, all three are checked, isValid ends false, and vrs holds only
                // the second wage's errors.
                isValid = Validator.TryValidateObject(wage, new ValidationContext(wage), vrs, true) && isValid;
            }


            if (isValid)
            {
                // The package is validated only when every wage passed. Its errors therefore never
                // appear alongside wage errors.
                isValid = Validator.TryValidateObject(myPackage, new ValidationContext(myPackage), vrs, true);
            }

            if (!isValid)
            {
                // All results, including wage errors, are shown with PackageData as the type
                // passed to the display helper.
                UITools.DisplayValidationResults(vrs, (typeof (PackageData)));
                e.Handled = true;
                return;
            }

            // EndEdit must run before DialogResult is set. Setting DialogResult on a window shown
            // with ShowDialog closes it, so the caller sees the updated node as soon as ShowDialog
            // returns.
            EndEdit();
            
            DialogResult = true;
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        // ReSharper disable UnusedParameter.Local
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        // ReSharper restore UnusedParameter.Local

        #endregion
    }
}
