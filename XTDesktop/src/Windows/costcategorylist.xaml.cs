/*
 * Shows cost categories from VMTools.Default.CostCategories in a grid, wrapping each
 * CostCategoryData in a UICostCategory, and lets users with cost access add, edit or delete them.
 * Add and edit open a CostCategoryWindow dialog. The matching command runs through
 * UIApplication.ExecuteCommand only when that dialog returns true, and RefreshCommand then
 * rebuilds the grid from the view model. A single window is kept in a static field that is cleared
 * on close. Its layout is loaded from and saved to the persistence stream named
 * "CostCategoryList".
 */
namespace XTDesktop.Windows {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Persistence;
    using XtUi.Common.Persistence;
    using XTClient.Common;
    using DalteRen.DataContracts;
    using XTViewModel;
    using XTViewModel.VMCommand;

    public partial class CostCategoryList : Window {
        /// <summary>
        /// Routed commands handled by the CanExecute/Executed pairs below; they are static so code
        /// can raise them directly, as RefreshCommand.Execute(null, this) does after each change.
        /// </summary>
        public static RoutedCommand CategoryEditCommand = new RoutedCommand();
        public static RoutedCommand CategoryAddCommand = new RoutedCommand();
        public static RoutedCommand CategoryDeleteCommand = new RoutedCommand();
        public static RoutedCommand RefreshCommand = new RoutedCommand();

        /// <summary>
        /// Window handed out by GetInstance; Window_Closed sets it back to null so the next call
        /// builds a fresh window instead of returning a closed one.
        /// </summary>
        private static CostCategoryList _instance = null;
        /// <summary>
        /// Shared by every instance; Window_Loaded restores and Window_Closing saves this window's
        /// layout through it.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();

        /// <summary>
        /// Replaced by a new list on open and on every refresh; the grid's ItemsSource points at
        /// it.
        /// </summary>
        private IList<UICostCategory> _dataSource;

        public static CostCategoryList GetInstance() {
            if (_instance == null) {
                _instance = new CostCategoryList();
            }
            return _instance;
        }

        public CostCategoryList() {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the categories on each call, so reopening an existing window shows current data;
        /// EnsureVisible and Activate bring it forward when it is already shown.
        /// </summary>
        public void OpenWindow() {
            _dataSource = VMTools.Default.CostCategories.Select((CostCategoryData c) => new UICostCategory(c)).ToList();
            grdCategories.ItemsSource = _dataSource;
            Show();
            this.EnsureVisible();
            Activate();
        }

        /// <summary>
        /// Editing needs accountancy or supervisor access plus cost access, and a selected
        /// category; the null-conditional yields false while grdCategories is still unset.
        /// </summary>
        private void CategoryEditCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var access = VMTools.Default.Columns.GlobalAccess;
            if ((access.HasAccountancyAccess || access.HasSupervisorAccess) && access.HasCostAccess) {
                e.CanExecute = grdCategories?.SelectedItem is UICostCategory;
            } else {
                e.CanExecute = false;
            }
        }

        private void CategoryEditExecuted(object sender, ExecutedRoutedEventArgs e) {
            var category = grdCategories.SelectedItem as UICostCategory;
            if (category == null) {
                return;
            }
            var editor = new CostCategoryWindow { Owner = this };
            // Only an OK result of true runs the edit command; cancelling or closing the dialog
            // gives false or null and no command runs.
            if (editor.ShowEdit(category) == true) {
                try {
                    UIApplication.ExecuteCommand(new CostCategoryEditCommandUI(category));
                    // Raises RefreshCommand on this window so the grid is rebuilt from the view
                    // model after the edit; Activate then takes focus back from the closed dialog.
                    RefreshCommand.Execute(null, this);
                    Activate();
                } catch (Exception ex) {
                    // Activating first puts this window in front before the error is reported.
                    Activate();
                    App.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Adding needs no selection, only the same access rule as edit and delete.
        /// </summary>
        private void CategoryAddCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var access = VMTools.Default.Columns.GlobalAccess;
            e.CanExecute = (access.HasAccountancyAccess || access.HasSupervisorAccess) && access.HasCostAccess;
        }

        private void CategoryAddExecuted(object sender, ExecutedRoutedEventArgs e) {
            var editor = new CostCategoryWindow();
            // A blank CostCategoryData is wrapped here and filled in through the dialog before the
            // add command receives it.
            var category = new UICostCategory(new CostCategoryData());
            editor.Owner = this;
            bool? result = editor.ShowAdd(category);
            if (result == true) {
                try {
                    UIApplication.ExecuteCommand(new CostCategoryAddCommandUI(category));
                    RefreshCommand.Execute(null, this);
                    Activate();
                } catch (Exception ex) {
                    Activate();
                    App.HandleException(ex);
                }
            }
        }

        private void CategoryDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var access = VMTools.Default.Columns.GlobalAccess;
            if ((access.HasAccountancyAccess || access.HasSupervisorAccess) && access.HasCostAccess) {
                e.CanExecute = grdCategories?.SelectedItem is UICostCategory;
            } else {
                e.CanExecute = false;
            }
        }

        private void CategoryDeleteExecuted(object sender, ExecutedRoutedEventArgs e) {
            var category = grdCategories.SelectedItem as UICostCategory;
            // Nothing is deleted unless the user answers Yes; CategoryDeleteCanExecute only
            // enables this when a category is selected.
            var answer = MessageBox.Show(
                CommonStrings.Strings.Caption_CostCategory + Environment.NewLine + CommonStrings.Strings.Phrase_DeleteObject,
                CommonStrings.Strings.Header_ObjectDelete,
                MessageBoxButton.YesNo);
            if (answer == MessageBoxResult.Yes) {
                try {
                    UIApplication.ExecuteCommand(new CostCategoryDeleteCommandUI(category));
                    RefreshCommand.Execute(null, this);
                } catch (Exception ex) {
                    Activate();
                    App.HandleException(ex);
                }
                // Runs after both success and failure, so the window regains focus after the
                // message box or error handling.
                Activate();
            }
        }

        private void RefreshExecuted(object sender, ExecutedRoutedEventArgs e) {
            // Builds new wrappers from the current view-model categories; clearing ItemsSource
            // before assigning the new list makes the grid drop its old rows first.
            _dataSource = VMTools.Default.CostCategories.Select((CostCategoryData c) => new UICostCategory(c)).ToList();
            grdCategories.ItemsSource = null;
            grdCategories.ItemsSource = _dataSource;
        }

        /// <summary>
        /// Copies the selected category's Memo into edtMemo; when nothing, or something other than
        /// a UICostCategory, is selected, the text is left as it was.
        /// </summary>
        private void ActivateMemo(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e) {
            if (grdCategories.SelectedItem is UICostCategory) {
                var category = grdCategories.SelectedItem as UICostCategory;
                edtMemo.Text = category?.CostCategory.Memo;
            }
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Focus goes back to the main window only when it is visible.
            _instance = null;
            MainWindow main = MainWindow.GetInstance();
            if (main.IsVisible) {
                main.Activate();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Restores the saved layout under the key "CostCategoryList"; Window_Closing writes
            // the same key back.
            _persistManager.Load(this, PersistenceHelper.Instance.GetStream("CostCategoryList"));
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            PersistenceHelper.Instance.SaveStream("CostCategoryList", _persistManager.Save(this));
        }
    }
}
