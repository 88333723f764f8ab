/*
 * A modal window that shows a searchable grid of employees and reports the user's choice in one of
 * three modes: Show for a single pick, ShowMulti for several picks with optional preselection and
 * title, and ShowExtended, which adds a checkbox that is read into BequeathEmployees. Each mode
 * sets the grid's source and selection mode and then blocks in ShowDialog. OK or a row activation
 * fills SelectedEmployee and SelectedEmployees, and callers read those fields after the call
 * returns. Grid layout and window position are saved on closing and restored on loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Persistence;
using DalteRen.DataContracts;
using XTViewModel;
using XtUi.Common;
using XtUi.Common.Persistence;

namespace XTClient.Common.Controls {
    /// <summary>
    /// Interaction logic for EmployeeSelect.xaml
    /// </summary>
    public partial class EmployeeSelect : Window {
        public UIEmployee SelectedEmployee;
        public bool BequeathEmployees;
        /// <summary>
        /// Static, so all instances share one manager for saving and restoring layout.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();
        public ICollection<UIEmployee> SelectedEmployees = new List<UIEmployee>();

        public void ShowExtended(IEnumerable<UIEmployee> source) {
            grdEmployees.ItemsSource = source;
            chkBequeathEmployees.Visibility = Visibility.Visible;
            grdEmployees.SelectionMode = SelectionMode.Extended;

            // BequeathEmployees changes only on OK; on any other outcome the selection list is
            // cleared so callers see no result.
            if (ShowDialog() == true) {
                BequeathEmployees = chkBequeathEmployees.IsChecked == true;
            }
            else {
                SelectedEmployees.Clear();
            }
        }

        public void AddColumns(IEnumerable<Telerik.Windows.Controls.GridViewColumn> columns) {
            grdEmployees.Columns.AddRange(columns);
        }
        
        public void ShowMulti(IEnumerable<UIEmployee> source, string header = "", IEnumerable<UIEmployee> selected = null) {
            grdEmployees.ItemsSource = source;
            chkBequeathEmployees.Visibility = Visibility.Collapsed;
            grdEmployees.SelectionMode = SelectionMode.Extended;
            // An empty header keeps the title set in XAML.
            if (header != "")
                this.Title = header;
            // Preselection must happen before ShowDialog, because that call blocks until the
            // window closes.
            if (selected != null) {
                foreach (var employee in selected) {
                    grdEmployees.SelectedItems.Add(employee);
                }
            }
            var dialogueResult = ShowDialog();
            if (dialogueResult != true)
                SelectedEmployees.Clear();
        }

        public void Show(IEnumerable<UIEmployee> source) {
            grdEmployees.ItemsSource = source;
            chkBequeathEmployees.Visibility = Visibility.Collapsed;
            grdEmployees.SelectionMode = SelectionMode.Single;
            if (ShowDialog() != true) {
                SelectedEmployee = null;
            }
        }

        public EmployeeSelect() {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            if (grdEmployees.SelectedItems != null) {
                SelectedEmployees = grdEmployees.SelectedItems.Select(it => it as UIEmployee).ToList();
            }

            // DialogResult is set only when a row is selected. OK with no selection therefore
            // closes the window with ShowDialog returning false, and the Show methods treat that
            // as a cancel.
            if (grdEmployees.SelectedItem != null) {
                var sl = grdEmployees.SelectedItem as UIEmployee;
                SelectedEmployee = sl;
                DialogResult = true;
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            SelectedEmployee = null;
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Activating a row accepts only that row, even in multi-select mode, and replaces
        /// SelectedEmployees with a one-item list.
        /// </summary>
        private void grdEmployees_RowActivated(object sender, RowEventArgs e) {
            if (grdEmployees.SelectedItem != null) {
                var sl = grdEmployees.SelectedItem as UIEmployee;
                SelectedEmployee = sl;
                SelectedEmployees.Clear();
                SelectedEmployees.Add(sl);
                DialogResult = true;
                Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The keys are fixed, so every instance of this dialog shares one saved grid layout
            // and position.
            PersistenceHelper.Instance.SaveStream("EmployeeSelectGrid", _persistManager.Save(grdEmployees));
            PersistenceHelper.Instance.SaveWindowPosition("EmployeeSelectWindow", this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            _persistManager.Load(this, PersistenceHelper.Instance.GetStream("EmployeeSelectWindow"));
            UITools.EnsureWindowVisible(this);
            _persistManager.Load(grdEmployees, PersistenceHelper.Instance.GetStream("EmployeeSelectGrid"));
            grdEmployees.ShowSearchPanel = true;
        }
    }
}
