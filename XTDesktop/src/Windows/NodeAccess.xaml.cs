/*
 * Window that lists per-employee access entries for one node, taken from a VMNodeAccess, with a
 * detail panel bound to the selected row. Routed commands add, remove and save entries. Remove and
 * Save write the selected entry to the backend through SetEmployeeNodeAccess, while Add only
 * changes the view model. Show(viewModel) must run before any command, because the handlers read
 * _viewModel.Node. Window and grid layout are restored on load and stored on closing through a
 * PersistenceManager that all instances share. Checkbox handlers keep the full-access box in step
 * with the four single rights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using Telerik.Windows.Controls;
using Telerik.Windows.Persistence;

using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;
using XtUi.Common;
using XtUi.Common.Persistence;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaction logic for NodeAccess.xaml
    /// </summary>
    public partial class NodeAccess : Window
    {
        /// <summary>
        /// Static, so every NodeAccess window uses the same command objects; the CanExecute and
        /// Executed handlers below give them their meaning for this window.
        /// </summary>
        public static RoutedCommand commandRemoveEmployee = new RoutedCommand();
        public static RoutedCommand commandAddEmployee = new RoutedCommand();

        public static RoutedCommand commandSave = new RoutedCommand();

        protected static PersistenceManager _persistManager = new PersistenceManager();
        protected VMNodeAccess _viewModel;

        /// <summary>
        /// Enabled only when the selected row is an access entry whose CanRemove is true; no
        /// selection, or an item of another type, leaves it disabled.
        /// </summary>
        public void RemoveEmployeeCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = false;
            VMNodeAccess.vmAccessEntity                entity = grdNodeAccess?.SelectedItem as VMNodeAccess.vmAccessEntity;
            if (entity != null && entity.CanRemove == true)
            {
                args.CanExecute = true;
            }
        }

        public void RemoveEmployeeExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            VMNodeAccess.vmAccessEntity                entity = grdNodeAccess?.SelectedItem as VMNodeAccess.vmAccessEntity;
            if (entity != null && entity.CanRemove == true)
            {
                // The entry's access is cleared first, so the backend receives the emptied rights
                // for this user and node before the entry leaves the list.
                entity.ClearAccess();
                CurrentBackend.CurrentServer.Instance(0).EmployeeMethods.SetEmployeeNodeAccess(entity.UserID, _viewModel.Node.AutoID, entity);
                _viewModel.RemoveEntry(entity);
            }
        }

        public void AddEmployeeExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            UIEmployee employee = XtUi.Common.UITools.SelectEmployee();
            if (employee != null)
            {
                // Nothing reaches the backend here; the new entry is stored only when Save runs on
                // it.
                _viewModel.AddEmployee(employee.Employee);
            }
        }

        public void SaveCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The entity?. check makes a missing selection and an unchanged entry both disable
            // Save.
            args.CanExecute = false;
            VMNodeAccess.vmAccessEntity                entity = grdNodeAccess?.SelectedItem as VMNodeAccess.vmAccessEntity;
            if (entity?.IsChanged == true)
            {
                args.CanExecute = true;
            }
        }

        public void SaveExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            IEmployeeMethods           methods = CurrentBackend.CurrentServer.Instance(0).EmployeeMethods;
            VMNodeAccess.vmAccessEntity                entity = grdNodeAccess?.SelectedItem as VMNodeAccess.vmAccessEntity;
            if (entity == null)
            {
                return;
            }

            methods.SetEmployeeNodeAccess(entity.UserID, _viewModel.Node.AutoID, entity);
            // Marked as saved only after the backend call returns, so if that call throws, the
            // entry stays changed and Save stays available.
            entity.WasSaved();
            MessageBox.Show(String.Format(CommonStrings.Strings.Phrase_AccessChangedFor, entity.UserText), CommonStrings.Strings.Caption_Info);
        }

        public NodeAccess()
        {
            InitializeComponent();
        }

        public void Show(VMNodeAccess viewModel)
        {
            DataContext = _viewModel = viewModel;
            // The detail panel stays empty until the grid selection handler fills it.
            pnlDetails.DataContext = null;
            grdNodeAccess.ItemsSource = _viewModel.AccessList;
            base.Show();
        }

        private void grdNodeAccess_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            pnlDetails.DataContext = grdNodeAccess.SelectedItem as XTViewModel.VMNodeAccess.vmAccessEntity;
            // Disabling the panel when nothing is selected stops edits that have no entry to go
            // to.
            pnlDetails.IsEnabled = (pnlDetails.DataContext != null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Visibility is captured before the persisted settings load and is put back
            // afterwards, so the window keeps its current visibility whatever the loaded state
            // holds.
            var visibility = this.Visibility;
            _persistManager.Load(this, PersistenceHelper.Instance.GetStream("NodeAccessWindow"));
            UITools.EnsureWindowVisible(this);

            _persistManager.Load(grdNodeAccess, PersistenceHelper.Instance.GetStream("NodeAccessGrid"));
            this.Visibility = visibility;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // These keys must match the ones used in Window_Loaded, or the saved layout won't be
            // found on the next load.
            PersistenceHelper.Instance.SaveWindowPosition("NodeAccessWindow", this);
            PersistenceHelper.Instance.SaveStream("NodeAccessGrid", _persistManager.Save(grdNodeAccess));
        }

        // auto enable write through when full is selected
        private void chkNodeFull_Click(object sender, RoutedEventArgs e)
        {
            // Only checking Full spreads to the other boxes; unchecking it leaves the four rights
            // as they are.
            if (((CheckBox)sender).IsChecked == true)
            {
                SetIsChecked(chkNodeRead, true);
                SetIsChecked(chkNodeAdd, true);
                SetIsChecked(chkNodeEdit, true);
                SetIsChecked(chkNodeDelete, true);
            }
        }

        // turn off full, if any access right has been removed
        private void chkNodeRead_Click(object sender, RoutedEventArgs e)
        {
            AdjustFullAccess();
        }

        private void chkNodeAdd_Click(object sender, RoutedEventArgs e)
        {
            AdjustFullAccess();
        }

        private void chkNodeDelete_Click(object sender, RoutedEventArgs e)
        {
            AdjustFullAccess();
        }

        private void chkNodeEdit_Click(object sender, RoutedEventArgs e)
        {
            AdjustFullAccess();
        }

        private void AdjustFullAccess()
        {
            // A null (indeterminate) state counts as unchecked, so Full turns on only when all
            // four rights are explicitly checked.
            bool value = chkNodeRead.IsChecked == true && chkNodeAdd.IsChecked == true && chkNodeEdit.IsChecked == true && chkNodeDelete.IsChecked == true;
            SetIsChecked(chkNodeFull, value);

        }
        /// <summary>
        /// Disabled boxes keep their value, so neither the Full click nor AdjustFullAccess changes
        /// a right or Full box the user cannot edit.
        /// </summary>
        private void SetIsChecked(CheckBox checkBox, bool? value)
        {
            if (checkBox.IsEnabled == true)
            {
                checkBox.IsChecked = value;
            }
        }
    }
}
