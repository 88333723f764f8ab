/*
 * A modal dialog for editing one customer's fields and its wage list. The caller must call
 * StartEdit or StartAdd before showing it; both bind the given CustomerData as DataContext, load
 * the wages into the wage control and then hide any field whose customer column is disabled. The
 * OK button validates the bound object. It closes the dialog with DialogResult true only when
 * validation passes, so a caller's ShowDialog returns true only for valid data.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using XtUi.Common;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTViewModel;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaction logic for CustomerEditWindow.xaml
    /// </summary>
    public partial class CustomerEditWindow : Window
    {
        public CustomerEditWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each label and editor pair shares the Enabled flag of one customer column ID, using the
        /// same IDs as the customer grid (for example 6 for supplier ID and 7 for wages). Hidden is
        /// used rather than Collapsed, so the fields keep their layout space.
        /// </summary>
        protected void DefineColumns()
        {
            var lst = VMTools.Default.Columns.CustomerColumns;

            // The chained assignment gives the label and the editor the same visibility value.
            this.lbName.Visibility      = this.edtName.Visibility      = lst.GetColumnByID( 1).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbStreet.Visibility    = this.edtStreet.Visibility    = lst.GetColumnByID( 2).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbPostalcode.Visibility= this.edtPostalcode.Visibility= lst.GetColumnByID( 3).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbPostbox.Visibility   = this.edtPostbox.Visibility   = lst.GetColumnByID( 4).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbTown.Visibility      = this.edtTown.Visibility      = lst.GetColumnByID( 5).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbPhone.Visibility     = this.edtPhone.Visibility     = lst.GetColumnByID( 8).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbFax.Visibility       = this.edtFax.Visibility       = lst.GetColumnByID( 9).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbEmail.Visibility     = this.edtEmail.Visibility     = lst.GetColumnByID(10).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.lbSupplierId.Visibility= this.edtSupplierId.Visibility= lst.GetColumnByID( 6).Enabled  ? Visibility.Visible : Visibility.Hidden;
            // The wage column has no label pair; the single wage control is hidden or shown.
            this.ctlWages.Visibility    = lst.GetColumnByID( 7).Enabled  ? Visibility.Visible : Visibility.Hidden;
            this.tbMemo.Visibility      = this.edtMemo.Visibility      = lst.GetColumnByID(11).Enabled  ? Visibility.Visible : Visibility.Hidden;
        }

        public void StartEdit(CustomerData customer, WageList wages)
        {
            this.DataContext = customer;
            this.Title = XTClient.Common.Resources.Strings.EditCustomer;
            this.ctlWages.Value = wages;
            // Column visibility depends only on the global column settings, not on the customer,
            // so the same call serves both edit and add.
            this.DefineColumns(); 
        }

        public void StartAdd(CustomerData customer, WageList wages)
        {
            this.DataContext = customer;
            this.Title = CommonStrings.Strings.Caption_AddCustomer;
            this.ctlWages.Value = wages;
            this.DefineColumns();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // If no CustomerData was bound, for example because neither Start method was called,
            // the click does nothing and the dialog stays open.
            var data = this.DataContext as CustomerData;
            if (data != null)
            {
                System.Collections.Generic.ICollection<ValidationResult> results;
                if (VMTools.TryValidate(data, out results)) // if no failed validation than save
                {
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    // DialogResult stays unset here, so the dialog remains open for the user to
                    // correct the input.
                    UITools.DisplayValidationResults(results, typeof(CustomerData));
                }
            }
        }

    }
}
