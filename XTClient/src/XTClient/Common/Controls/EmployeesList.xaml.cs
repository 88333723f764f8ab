/*
 * A user control that shows a caller-supplied collection of employee records in a list box and
 * edits that collection in place: it adds employees chosen in a selection dialog and removes the
 * selected ones. The ItemsSource dependency property is copied into the list box whenever it
 * changes. The collection need not raise change notifications, so both buttons refresh the list
 * box after editing it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalteRen.DataContracts;
using XtUi.Common;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for EmployeesList.xaml
    /// </summary>
    public partial class EmployeesList
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(ICollection<EmployeeData>), typeof(EmployeesList),
                new PropertyMetadata(OnItemsSourcePropertyChanged));

        public EmployeesList() {
            InitializeComponent();
            // ItemsSource still holds its default here, so the list box gets its real source later
            // from the property-changed callback.
            lstBoxEmpls.ItemsSource = ItemsSource;
        }

        public ICollection<EmployeeData> ItemsSource {
            get { return GetValue(ItemsSourceProperty) as ICollection<EmployeeData>; }
            set { SetValue(ItemsSourceProperty, value); }
        }

        static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var uc = sender as EmployeesList;
            if (uc != null) {
                uc.OnItemsSourceChanged(e.OldValue as ICollection<EmployeeData>, e.NewValue as ICollection<EmployeeData>);
                uc.lstBoxEmpls.ItemsSource = uc.ItemsSource;
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so the
        /// control stays subscribed only to the collection it currently shows.
        /// </summary>
        void OnItemsSourceChanged(ICollection<EmployeeData> oldValue, ICollection<EmployeeData> newValue) {
            var ncc = oldValue as INotifyCollectionChanged;
            if (ncc != null)
                ncc.CollectionChanged -= newValueINotifyCollectionChanged_CollectionChanged;
            ncc = newValue as INotifyCollectionChanged;
            if (ncc != null)
                ncc.CollectionChanged += newValueINotifyCollectionChanged_CollectionChanged;
        }

        void newValueINotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        }

        private void btnAddEmpl_Click(object sender, RoutedEventArgs e) {
            var employees = UITools.SelectEmployees();
            if (employees != null) {
                var employeesFromSource = ItemsSource;
                foreach (var employee in employees) {
                    var current = employee;
                    // Employees already present with the same AutoID are skipped, so picking the
                    // same person twice adds only one record.
                    if (employeesFromSource.Count(emp => emp.AutoID == current.Employee.AutoID) == 0) {
                        employeesFromSource.Add(employee.Employee);
                    }
                }
            }
            lstBoxEmpls.Items.Refresh();
        }

        private void btnRemoveEmployee_Click(object sender, RoutedEventArgs e) {
            // The list box holds the same collection object as ItemsSource, so removing items here
            // changes the caller's collection.
            var lst = (ICollection<EmployeeData>) lstBoxEmpls.ItemsSource;
            // Selected items are gathered first because removing them while enumerating
            // SelectedItems would change that selection mid-loop.
            var toRemove = new List<EmployeeData>();
            foreach (var itm in lstBoxEmpls.SelectedItems) {
                var player = itm as EmployeeData;
                if (player != null) {
                    toRemove.Add(player);
                }
            }
            toRemove.ForEach(empToRemove => lst.Remove(empToRemove));
            lstBoxEmpls.Items.Refresh();
        }
    }
}
