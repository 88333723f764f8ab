/*
 * A WPF user control that shows one node's package properties: a node-state combo box, edit
 * fields, a "bequeath" check box and one list that mixes the node's groups and employees. Routed
 * commands add, remove or inherit entries in that list, or bequeath editors to the selected
 * entries. After the add, remove and inherit commands change the node's lists, the control
 * rebuilds the list and starts a background PackageEditCommandUI while the main window's busy
 * indicator is shown. SetDataContext binds a node and subscribes to its property changes so the
 * state combo stays in step. DefineColumns hides fields whose columns are disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using XTViewModel;
using XTViewModel.VMCommand;
using Telerik.Windows.Persistence;
using Telerik.Windows.Controls.GridView;
using wpf = System.Windows.Controls;
using DalteRen.DataContracts;
using XTViewModel.PicklistUI;
using DalteRen.Enums;

namespace XTDesktop.Controls
{
    /// <summary>
    /// Interaction logic for NodeBaseProperties.xaml
    /// </summary>
    public partial class NodeBaseProperties : UserControl
    {
        #region Public data

        /// <summary>
        /// One instance, shared by every NodeBaseProperties control.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();

        /// <summary>
        /// Static routed commands, one per list action; each matches, by name, a ...CanExecute /
        /// ...Executed handler pair below.
        /// </summary>
        public static RoutedCommand RemoveEmployeeCommand = new RoutedCommand();
        public static RoutedCommand BequeathEditorsCommand = new RoutedCommand();
        public static RoutedCommand AddEmployeeCommand = new RoutedCommand();
        public static RoutedCommand InheritEmployeesCommand = new RoutedCommand();
        public static RoutedCommand AddGroupCommand = new RoutedCommand();

        #endregion

        #region Private methods

        /// <summary>
        /// Nothing happens for read-only nodes. Because this is async void, callers return at the
        /// first await, before the edit command finishes, and they can't observe its outcome.
        /// </summary>
        private async void ExecuteEditCommand(UINode node)
        {
            if (node.IsReadOnly)
            {
                return;
            }

            try
            {
                // Set on the UI thread before the work starts, so the indicator shows for the
                // whole command.
                XTDesktop.Windows.MainWindow.GetInstance().busyIndicator.IsBusy = true;

                // Awaited, so an exception of the command reaches the catch below.
                await Task.Run(() =>
                    {
                        // DoBequeathEditors is read here on a thread-pool thread; its getter
                        // marshals to the dispatcher to read the check box.
                        UIApplication.ExecuteCommand(new PackageEditCommandUI(node, this.DoBequeathEditors, false));

                        // This clears the indicator only on the success path; a failure clears it
                        // in the catch.
                        this.Dispatcher.Invoke(() => XTDesktop.Windows.MainWindow.GetInstance().busyIndicator.IsBusy = false);
                    });
            }
            catch (Exception ex)
            {
                // After the await, this code runs again on the UI thread, so the indicator can be
                // set directly and Dispatcher.Invoke runs the handler at once.
                XTDesktop.Windows.MainWindow.GetInstance().busyIndicator.IsBusy = false;
                this.Dispatcher.Invoke(() => App.HandleException(ex));
            }
        }

        /// <summary>
        /// Enabled with edit access when the list's SelectedItem is an employee or any selected
        /// item is a group. The Executed handler instead removes every selected employee.
        /// </summary>
        private void RemoveEmployeeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (DataContext as UINode)?.ListData?.AccessPackage?.HasEditAccess == true &&
                (GetCurrentEmployee() != null || GetSelectedGroups().Any());
        }

        private void RemoveEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Selections are copied into lists before the node's collections change and the list's
            // ItemsSource is replaced.
            var emps = GetSelectedEmployees();
            var grps = GetSelectedGroups();
            var node = (UINode)DataContext;

            // Entries are matched by AutoID. Single throws if a selected ID is missing from the
            // node's list or appears more than once.
            foreach (var empID in emps.Select(emp => emp.AutoID))
            {
                node.ListData.Employees.Remove(node.ListData.Employees.Single(em => em.AutoID == empID));
            }

            foreach (var groupID in grps.Select(gr => gr.AutoID))
            {
                node.ListData.Groups.Remove(node.ListData.Groups.Single(gr => gr.AutoID == groupID));
            }

            // ItemsSource is cleared and then set to a fresh list with groups first, then
            // employees.
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(node.ListData);

            // Runs in the background; the handler returns before the edit is saved.
            ExecuteEditCommand(node);
        }

        /// <summary>
        /// Needs local admin access, unlike the other list commands, which need edit access. Any
        /// selected employee or group enables it.
        /// </summary>
        private void BequeathEditorsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (DataContext as UINode)?.ListData?.AccessPackage?.HasLocalAdminAccess == true &&
                (GetSelectedEmployees().Any() || GetSelectedGroups().Any());
        }

        private void BequeathEditorsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var employees = GetSelectedEmployees();
            var groups = GetSelectedGroups();
            var node = (UINode)DataContext;

            XTDesktop.Windows.MainWindow.GetInstance().busyIndicator.IsBusy = true;

            // The task is not awaited. Errors are handled inside it, so App.HandleException runs
            // on the pool thread, and the finally clears the indicator on both paths.
            var im = Task.Run( () =>
            {
                // The Select calls are deferred, but their sources are the lists copied on the UI
                // thread, so later selection changes don't alter the IDs.
                var command = new PackageBequeathEditorsCommandUI(node, employees.Select(em => em.AutoID), groups.Select(gr => gr.AutoID));
                try
                {
                    UIApplication.ExecuteCommand(command);
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                finally
                {
                    this.Dispatcher.Invoke(() => XTDesktop.Windows.MainWindow.GetInstance().busyIndicator.IsBusy = false);
                }
            });
        }

        /// <summary>
        /// Only edit access is needed; the picker decides what gets added.
        /// </summary>
        private void AddEmployeeCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = (DataContext as UINode)?.ListData?.AccessPackage?.HasEditAccess == true;
        }

        private void AddEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UINode node = (UINode)DataContext;
            bool keepBequeath;
            // The picker also returns the bequeath choice. It is written to the check box before
            // ExecuteEditCommand, which reads it back through DoBequeathEditors.
            var employees = XtUi.Common.UITools.SelectEmployeesExt(out keepBequeath);
            DoBequeathEditors = keepBequeath;
            foreach (var employee in employees.Select(em => em.Employee))
            {
                // Duplicates by AutoID are skipped. For example, if the node holds IDs 3 and 5 and
                // the picker returns 5 and 7, only 7 is added.
                if (node.ListData.Employees.Any(em => em.AutoID == employee.AutoID) == false)
                {
                    node.ListData.Employees.Add(employee);
                }
            }

            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(node.ListData);

            ExecuteEditCommand(node);
        }

        private void InheritEmployeesCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            UINode node = (UINode)DataContext;

            // Stays false when no node is bound.
            args.CanExecute = false;

            if (node == null)
            {
                return;
            }

            // Root nodes are excluded because inheriting reads from node.Parent.
            args.CanExecute = (DataContext as UINode)?.ListData?.AccessPackage?.HasEditAccess == true && !node.isRoot;
        }

        private void InheritEmployeesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UINode node = (UINode)DataContext;

            if (node == null)
            {
                return;
            }

            if (node.isRoot)
            {
                return;
            }

            // For a non-root node, Parent is dereferenced without a null check.
            UINode parent = node.Parent;
            // Merges the parent's entries into the node's lists as a union by AutoID; nothing
            // already on the node is removed.
            foreach (var employee in parent.ListData.Employees)
            {
                if (node.ListData.Employees.Any(em => em.AutoID == employee.AutoID) == false)
                {
                    node.ListData.Employees.Add(employee);
                }
            }
            foreach (var group in parent.ListData.Groups)
            {
                if (node.ListData.Groups.Any(gr => gr.AutoID == group.AutoID) == false)
                {
                    node.ListData.Groups.Add(group);
                }
            }

            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(node.ListData);

            ExecuteEditCommand(node);
        }

        private void AddGroupCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = (DataContext as UINode)?.ListData?.AccessPackage?.HasEditAccess == true;
        }

        private void AddGroupExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UINode node = (UINode)DataContext;
            bool keepBequeath;
            // Each picked item wraps the group in its Group property; only groups not already
            // present by AutoID are added.
            var groups = XtUi.Common.UITools.SelectGroupsExt(out keepBequeath);
            DoBequeathEditors = keepBequeath;
            foreach (var group in groups)
            {
                if (node.ListData.Groups.Any(gr => gr.AutoID == group.Group.AutoID) == false)
                {
                    node.ListData.Groups.Add(group.Group);
                }
            }

            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(node.ListData);

            ExecuteEditCommand(node);
        }

        /// <summary>
        /// Returns null when the node has no list data, which leaves the list empty. Otherwise it
        /// builds a new mixed list, and the selection helpers below split it again by type.
        /// </summary>
        private List<object> GetGroupsEmployees(PackageLists listData)
        {
            if (listData == null)
            {
                return null;
            }

            List<object> res = new List<object>();
            res.AddRange(listData.Groups);
            res.AddRange(listData.Employees);
            return res;
        }

        /// <summary>
        /// Backed by chkBequeath. Dispatcher.Invoke lets background code read and write it; a null
        /// (indeterminate) check state reads as false.
        /// </summary>
        public bool DoBequeathEditors
        {
            get
            {
                bool val = false;
                this.Dispatcher.Invoke(() => val = chkBequeath.IsChecked ?? false);
                return val;
            }

            set
            {
                this.Dispatcher.Invoke(() => chkBequeath.IsChecked = value);
            }
        }

        /// <summary>
        /// Looks only at the single SelectedItem. It returns null when the list doesn't exist yet
        /// or that item is a group.
        /// </summary>
        private EmployeeData GetCurrentEmployee()
        {
            if (lstEmployees == null)
            {
                return null;
            }

            return lstEmployees.SelectedItem as EmployeeData;
        }

        /// <summary>
        /// Filters SelectedItems to employees into a new list, so the result doesn't change when
        /// the selection does. It is empty when the list doesn't exist.
        /// </summary>
        private IEnumerable<EmployeeData> GetSelectedEmployees()
        {
            List<EmployeeData> emps = new List<EmployeeData>();
            if (lstEmployees == null)
            {
                return Enumerable.Empty<EmployeeData>();
            }
            foreach (var item in lstEmployees.SelectedItems)
            {
                var data = item as EmployeeData;
                if (data != null)
                {
                    emps.Add((EmployeeData)item);
                }
            }

            return emps;
        }

        /// <summary>
        /// Same as GetSelectedEmployees, but keeps the GroupData items.
        /// </summary>
        private IEnumerable<GroupData> GetSelectedGroups()
        {
            List<GroupData> groups = new List<GroupData>();
            if (lstEmployees == null)
            {
                return Enumerable.Empty<GroupData>();
            }
            foreach (var item in lstEmployees.SelectedItems)
            {
                var data = item as GroupData;
                if (data != null)
                {
                    groups.Add((GroupData)item);
                }
            }

            return groups;
        }

        #endregion

        #region Constructor

        public NodeBaseProperties()
        {
            InitializeComponent();
        }

        #endregion

        public void LoadPersist()
        {
        }

        public void SavePersist()
        {
        }

        /// <summary>
        /// Entry point for binding a node. Each call adds another PropertyChanged handler to the
        /// given node.
        /// </summary>
        public void SetDataContext(UINode node)
        {
            DataContext = node;

            if (node != null)
            {
                // The combo index is the NodeState value cast to int, so the items must follow the
                // enum's order. The SelectionChanged this raises sees no difference from the
                // node's state, so it does nothing.
                cboNodestate.SelectedIndex = (int)node.Package.NodeState;
                lstEmployees.ItemsSource = GetGroupsEmployees(node.ListData);
            }
            // A null node gives a null reference here, so no handler is attached.
            System.ComponentModel.INotifyPropertyChanged notify = node;
            if (notify != null)
            {
                notify.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(notify_PropertyChanged);
            }
            SetEditables();
        }

        /// <summary>
        /// For read-only nodes the four edit fields keep their current IsEnabled values; otherwise
        /// each one follows the node's own rule.
        /// </summary>
        private void SetEditables()
        {
            var node = (UINode)DataContext;

            if (node == null)
            {
                return;
            }

            if (node.IsReadOnly == true)
            {
                return;
            }

            this.edtOfferedHours.IsEnabled = node.AllowEditOfferedHours();
            this.edtOfferedCost.IsEnabled = node.AllowEditOfferedCost();
            this.edtCalculatedHours.IsEnabled = node.AllowEditCalculatedHours();
            this.edtCalculatedCost.IsEnabled = node.AllowEditCalculatedCost();
        }

        /// <summary>
        /// Anything that is not a UINode is ignored.
        /// </summary>
        private void UpdateNodeStateInUI(object obj)
        {
            var node = obj as UINode;

            if (node != null)
            {
                this.cboNodestate.SelectedIndex = (int)node.Package.NodeState;
            }
        }

        /// <summary>
        /// Any property change, whatever its name, resyncs the state combo. Dispatcher.Invoke makes
        /// this work when the node raises the event off the UI thread.
        /// </summary>
        private void notify_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                UpdateNodeStateInUI(this.DataContext);
            });
        }

        /// <summary>
        /// Each field is shown only if its column is enabled in the package column configuration.
        /// Cost fields also need global cost access. Hidden fields keep their layout space because
        /// Hidden, not Collapsed, is used.
        /// </summary>
        internal void DefineColumns()
        {
            var cols = VMTools.Default.Columns.PackageColumns;
            this.edtClient.Visibility = cols.GetColumnByID((int)ColumnType.CLIENT).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtStartDate.Visibility = cols.GetColumnByID((int)ColumnType.STARTDATE).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtTargetDate.Visibility = cols.GetColumnByID((int)ColumnType.TARGETDATE).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtDescription.Visibility = cols.GetColumnByID((int)ColumnType.PACKAGEDESCRIPTION).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtCalculatedHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_CALCULATED_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtDebitHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_DEBIT_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtDebitCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_DEBITCOST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtCreditHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_CREDIT_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtNetCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_NET_COST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtCalculatedCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_CALCULATED_COST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtOfferedHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_OFFERED_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtOfferedCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_OFFERED_COST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtPreparedHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_PREPARED_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtPreparedCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_PREPARED_COST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtBilledHours.Visibility = cols.GetColumnByID((int)ColumnType.NODE_BILLED_HOURS).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.edtBilledCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_BILLED_COST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.edtGrossCost.Visibility = cols.GetColumnByID((int)ColumnType.NODE_GROSSCOST).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.ctlEmployees.Visibility = cols.GetColumnByID((int)ColumnType.PACKAGE_CONTACT).Enabled ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The prompt appears only when the chosen index differs from the node's current state and
        /// the node allows state edits.
        /// </summary>
        private void cboNodestate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UINode node = this.DataContext as UINode;
            if (node != null)
            {
                if(node.CanEditNodeState == false)
                {
                    return;
                }
                if (this.cboNodestate.SelectedIndex != (int)node.Package.NodeState)
                {
                    // The index is cast back to NodeState, using the same ordering as
                    // SetDataContext.
                    DalteRen.Enums.NodeState newState = (DalteRen.Enums.NodeState)this.cboNodestate.SelectedIndex;
                    if (System.Windows.MessageBox.Show(string.Format(CommonStrings.Strings.Caption_RequestNodeStateChange, XTViewModel.VMTools.GetNodeStateText(newState)), CommonStrings.Strings.Header_Request, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // On Yes, the command runs first and then the node's local state is
                        // updated to match the combo.
                        UIApplication.ExecuteCommand(new PackageSetStateCommandUI(node, newState));
                        node.Package.NodeState = newState;
                    }
                    else
                    {
                        // On No, the combo is reset. The SelectionChanged this raises finds the
                        // index equal to the state, so there is no second prompt.
                        UpdateNodeStateInUI(node);
                    }
                }
            }
        }
    }
}
