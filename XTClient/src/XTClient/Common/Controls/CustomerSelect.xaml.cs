/*
 * Modal window for picking one customer from a grid. The caller fills the grid with
 * AssignItemsSource, shows the window as a dialog, and reads SelectedCustomer once the dialog
 * result is true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DalteRen.DataContracts;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for CustomerSelect.xaml
    /// </summary>
    public partial class CustomerSelect : Window
    {
        public CustomerData SelectedCustomer;

        public void AssignItemsSource(IEnumerable<CustomerData> source)
        {
            grdCustomers.ItemsSource = source;
        }

        public CustomerSelect()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, OK closes the window without setting DialogResult or
            // SelectedCustomer.
            if (grdCustomers.SelectedItem != null)
            {
                CustomerData selected = (CustomerData)grdCustomers.SelectedItem;

                SelectedCustomer = selected;
                DialogResult = true;
            }

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SelectedCustomer = null;
            DialogResult = false;
            Close();
        }
    }
}
