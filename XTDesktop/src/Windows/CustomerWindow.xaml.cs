/*
 * A single-instance window that lists customers in a grid, with edit, add and delete routed
 * commands allowed by column access rights and, for edit and delete, a selected row. ReloadSource
 * reads the customer list from VMTools.Default. It then calls the backend once per customer to
 * store the currently valid external wage on each object before binding the grid. Edit and add
 * open CustomerEditWindow modally, run a UI command object when the dialog returns true and reload
 * the grid. Command exceptions go to App.HandleException. Closing the window saves its position
 * and clears the instance, so GetInstance builds a new window next time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Persistence;
using XtUi.Common;
using XtUi.Common.Persistence;
using XTClient.Common;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTViewModel;
using XTViewModel.VMCommand;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaction logic for CustomerWindow.xaml
    /// </summary>
    public partial class CustomerWindow: Window
    {
        /// <summary>
        /// The Singleton instance of this window
        /// </summary>
        protected static CustomerWindow       _instance;

        /// <summary>
        /// This field is filled by ReloadSource; OnSelectionChanged searches it by AutoID.
        /// </summary>
        private   IList<CustomerData>         _dataSource;

        public static RoutedCommand CustomerEditCommand   = new RoutedCommand();
        public static RoutedCommand CustomerAddCommand    = new RoutedCommand();
        public static RoutedCommand CustomerDeleteCommand = new RoutedCommand();

        #region CustomerEditCommand

        /// <summary>
        /// Returning early leaves CanExecute at its default of false, so the commands are disabled
        /// while the grid is missing or after the window has closed.
        /// </summary>
        private void CustomerEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((this.grdCustomer == null) || (_instance == null))
                return;
            e.CanExecute = VMTools.Default.Columns.CustomerColumns.HasEditAccess && this.grdCustomer.SelectedItem != null;
        }

        private void CustomerEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute has already required a selection, so this cast has a row to work on.
            var customer = (CustomerData)this.grdCustomer.SelectedItem;
            CustomerEditWindow form = new CustomerEditWindow();
            form.Owner = this;
            // The same WageList instance is given to the dialog and then to the edit command.
            var wages = new WageList(CurrentBackend.CurrentServer.Instance().CustomerMethods.GetCustomerWages(customer.AutoID));
            form.StartEdit(customer, wages);
            if (form.ShowDialog() == true)
            {
                try
                {
                    // If the command throws, the exception is reported and the grid still reloads
                    // below.
                    UIApplication.ExecuteCommand(new CustomerEditCommandUI(customer, wages));
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                this.ReloadSource();
                // After the reload, the memo box is refilled from whichever row is then selected.
                if (this.grdCustomer.Items.Count > 0)
                    if ((this.grdCustomer.SelectedItem is CustomerData))
                    {
                        edtMemo.Text = ((CustomerData)this.grdCustomer.SelectedItem).Memo;
                    }
            }
            else
            {
                // The cached customer list holds the object the cancelled dialog wrote into.
                VMTools.Default.RefreshCustomers();
                this.ReloadSource();
            }
            e.Handled = true;
        }

        #endregion CustomerEditCommand


        #region CustomerAddCommand

        private void CustomerAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((this.grdCustomer == null) || (_instance == null))
                return;
            e.CanExecute = VMTools.Default.Columns.CustomerColumns.HasAddAccess;
        }

        private void CustomerAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The new empty customer is filled in by the dialog through its DataContext binding.
            var customer = new CustomerData();
            var form = new CustomerEditWindow();
            form.Owner = this;
            var wages = new WageList();
            form.StartAdd(customer, wages);
            if (form.ShowDialog() == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new CustomerAddCommandUI(customer, wages));
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                this.ReloadSource();
            }
            // The owner link is cleared once the dialog has returned.
            form.Owner = null;
            e.Handled = true;
        }

        #endregion CustomerAddCommand


        #region CustomerDeleteCommand

        private void CustomerDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((this.grdCustomer == null) || (_instance == null))
                return;
            e.CanExecute = VMTools.Default.Columns.CustomerColumns.HasDeleteAccess && this.grdCustomer.SelectedItem != null;
        }

        private void CustomerDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var customer = (CustomerData)this.grdCustomer.SelectedItem;
            // Nothing is deleted unless the user answers Yes.
            if (MessageBox.Show(CommonStrings.Strings.Phrase_DeleteObject, XTClient.Common.Resources.Strings.DeleteCustomer, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                    UIApplication.ExecuteCommand(new CustomerDeleteCommandUI(customer));
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                this.ReloadSource();
            }
        }

        #endregion CustomerDeleteCommand

        /// <summary>
        /// The instance is created lazily on first use. Window_Closed resets it to null because a
        /// closed WPF window cannot be shown again.
        /// </summary>
        public static CustomerWindow GetInstance()
        {
            if (_instance == null)
                _instance = new CustomerWindow();
            return _instance;
        }

        private CustomerWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Columns are set and data is loaded before Show, and the first row is preselected when
        /// the list is not empty.
        /// </summary>
        public void OpenWindow() 
        {
            this.DefineColumns();
            ReloadSource();
            if (this.grdCustomer.Items.Count > 0)
            {
                this.grdCustomer.SelectedItem = this.grdCustomer.Items[0];
            }
            this.Show();
            this.EnsureVisible();   // make window visible  
            this.Activate();
        }

        protected void DefineColumns() 
        {
            // Each grid column's unique name is paired with its customer column ID; for example,
            // "E-Mail" uses ID 10, the same ID the edit dialog uses for its email field. ID 11
            // (memo) has no grid column, and ID 7 also controls the wage panel below.
            foreach (var hd in new[] {
                new { UniqueName = "Name", ColID = 1 }, 
                new { UniqueName = "Street", ColID = 2 }, 
                new { UniqueName = "PostalCode", ColID = 3 }, 
                new { UniqueName = "POBox", ColID = 4 }, 
                new { UniqueName = "Town", ColID = 5 }, 
                new { UniqueName = "SupplierID", ColID = 6 }, 
                new { UniqueName = "ExternalWage", ColID = 7 }, 
                new { UniqueName = "Phone", ColID = 8 }, 
                new { UniqueName = "Fax", ColID = 9 }, 
                new { UniqueName = "E-Mail", ColID = 10 }, 
            })
            {
                // The Telerik column collection is indexed by each column's unique name.
                this.grdCustomer.Columns[hd.UniqueName].IsVisible = VMTools.Default.Columns.CustomerColumns.GetColumnByID(hd.ColID).Enabled;
            }
            this.tbMemo.Visibility = this.edtMemo.Visibility = VMTools.Default.Columns.CustomerColumns.GetColumnByID(11).Enabled ? Visibility.Visible : Visibility.Hidden;

            this.ctlrWages.Visibility = VMTools.Default.Columns.CustomerColumns.GetColumnByID(7).Enabled ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The loop finds the cached customer whose AutoID matches the selected row. It takes the
        /// memo from that customer and fetches its wages from the backend for the wage panel.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            foreach(var k in _dataSource)
                if (this.grdCustomer.SelectedItem is CustomerData)
                {
                    var orig = (CustomerData)(this.grdCustomer.SelectedItem);
                    if (k.AutoID.Equals(orig.AutoID))
                    {
                        edtMemo.Text = k.Memo;
                        var wList = new WageList(CurrentBackend.CurrentServer.Instance().CustomerMethods.GetCustomerWages(k.AutoID));
                        this.ctlrWages.Value = wList;
                    }
                }
        }

        private void ReloadSource()
        {
            _dataSource = VMTools.Default.Customers;
            // A new list is assigned on each call, so the grid rebinds to fresh contents.
            this.grdCustomer.ItemsSource = SetExternalWage();
        }

        /// <summary>
        /// The method makes one backend call per customer. The list is copied, but the CustomerData
        /// objects are shared with the cache, so ExternalWage is written onto the cached customers.
        /// </summary>
        private IList<CustomerData> SetExternalWage()
        {
            List<CustomerData> DataSource = new List<CustomerData>(_dataSource);
            
            foreach (var k in DataSource)
            {
                var wList = new WageList(CurrentBackend.CurrentServer.Instance().CustomerMethods.GetCustomerWages(k.AutoID));
                DateTime curDate = DateTime.Now;
                // Both bounds are strict, so a wage whose ValidFrom or ValidUntil equals the
                // current time is not picked. When several wages match, the first in list order
                // wins.
                WageData wage = wList.Where(f => curDate > f.ValidFrom && curDate < f.ValidUntil).FirstOrDefault();
                // Customers with no current wage, or with a null WageExtern, keep their previous
                // ExternalWage value.
                if (wage != null)
                {
                    if (wage.WageExtern.HasValue)
                        k.ExternalWage = wage.WageExtern.Value;
                }
            }
            return DataSource;
        }

        // Save window position
        private static PersistenceManager persistanceManager = new PersistenceManager();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The saved layout is restored under the "CustomerWindow" key, and the window is then
            // moved on screen if needed.
            persistanceManager.Load(this, PersistenceHelper.Instance.GetStream("CustomerWindow"));
            XtUi.Common.UITools.EnsureWindowVisible(this);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // The position is saved under the same key that Window_Loaded reads.
            PersistenceHelper.Instance.SaveWindowPosition("CustomerWindow", this);

            _instance = null;
            MainWindow main = MainWindow.GetInstance();
            // Focus returns to the main window only if it is still visible.
            if (main.IsVisible)
                main.Activate();
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // The window is shown in the taskbar once it has been activated.
            this.ShowInTaskbar = true;
        }
    }
}
