/*
 * Lets the user pick a customer from a combo box filled from VMTools.Default.Customers and exposes
 * the choice through two-way Value (the CustomerData) and CustomerID properties. Choosing an item
 * writes both properties and raises ClientChanged. Items are matched to Value or CustomerID by
 * AutoID rather than by reference. Items stay empty until the Loaded handler fills the list, so
 * that handler applies any Value or CustomerID bound earlier. IsReadOnly swaps the editing panel
 * for a plain text showing the customer's Title.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTClient.Common.Controls
{
    public partial class ClientEdit : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(CustomerData), typeof(ClientEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// -1 means no customer: the Loaded handler skips selection for it and the clear button
        /// writes it back.
        /// </summary>
        public static readonly DependencyProperty CustomerIDProperty = DependencyProperty.Register("CustomerID", typeof(int), typeof(ClientEdit),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCustomerIDChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ClientEdit),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsReadOnlyChanged));

        /// <summary>
        /// Raised only when the combo box adds a selected item, after Value and CustomerID already
        /// hold it, so handlers read the new customer.
        /// </summary>
        public event SelectionChangedEventHandler ClientChanged;

        public ClientEdit()
        {
            InitializeComponent();
            DesignerProperties.GetIsInDesignMode(this);
        }

        public CustomerData Value
        {
            get { return (CustomerData)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); ; }
        }

        public int CustomerID
        {
            get { return (int)GetValue(CustomerIDProperty); }
            set { SetValue(CustomerIDProperty, value); ; }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); ; }
        }

        /// <summary>
        /// Reloads the item list but does not re-apply Value or CustomerID to it.
        /// </summary>
        public void Refresh()
        {
            comboClients.ItemsSource = VMTools.Default.Customers;
        }

        public static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClientEdit c = sender as ClientEdit;

            if (sender == null)
                return;

            // A null Value blanks the text but leaves the combo box selection unchanged.
            if (eventArgs.NewValue == null)
            {
                c.txtCustomer.Text = string.Empty;
                return;
            }

            c.SetSelectedItem((CustomerData)eventArgs.NewValue); 
 
        }

        public static void OnCustomerIDChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClientEdit c = sender as ClientEdit;

            if (sender == null)
                return;

            // Items is empty until the control has loaded, so an ID set before then selects
            // nothing here and is applied by the load handler instead.
            foreach (var user in c.comboClients.Items)
            {
                if (((CustomerData)user).AutoID == (int)eventArgs.NewValue)
                {
                    c.comboClients.SelectedItem = user;
                    break;
                }
            }

        }

        public static void OnIsReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClientEdit c = sender as ClientEdit;

            if (sender == null)
                return;

            bool isReadOnly = (bool)eventArgs.NewValue;

            // Both are toggled together, so exactly one of the panel and the text is visible.
            c.panelEdit.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            c.txtCustomer.Visibility = isReadOnly ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Any CustomerData with a matching AutoID selects the list's own instance. The Title is
        /// written even when nothing matches, for example before load when Items is empty.
        /// </summary>
        private void SetSelectedItem(CustomerData customerData)
        {
            foreach (var item in comboClients.Items)
            {
                if (((CustomerData)item).AutoID == customerData.AutoID)
                {
                    comboClients.SelectedItem = item;
                    break;
                }
            }

            txtCustomer.Text = customerData.Title;
        }

        private void comboClients_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null, as the clear button does, arrives here with no added
            // items and returns, so ClientChanged is not raised on clear.
            if (e.AddedItems.Count == 0)
                return;

            this.Value = (CustomerData)e.AddedItems[0];
            this.CustomerID = ((CustomerData)e.AddedItems[0]).AutoID;
            this.ClientChanged?.Invoke(this, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                comboClients.ItemsSource = VMTools.Default.Customers;

                // When both are set, Value wins and CustomerID is not consulted.
                if (this.Value != null)
                {
                    SetSelectedItem(this.Value);
                }
                else if (this.CustomerID != -1)
                {
                    foreach (var item in comboClients.Items)
                    {
                        if (((CustomerData)item).AutoID == this.CustomerID)
                        {
                            comboClients.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value is cleared first, which blanks the text. CustomerID is then reset to -1, and the
        /// selection is finally dropped.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.Value = null;
            this.CustomerID = -1;
            comboClients.SelectedItem = null;
        }
    }
}
