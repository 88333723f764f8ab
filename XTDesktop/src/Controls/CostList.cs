/*
 * A user control that lists one node's costs in a Telerik grid and offers routed commands to
 * create, edit, view and delete a cost and to export the grid to an ExcelML file. SetActNode
 * stores the node in _actNode, which every command handler then reads, and fills the grid from the
 * node's costs. Create, edit and delete open a CostWindow dialog or a confirmation box, run the
 * matching UIApplication command, refresh the node and pass it back to the main window. The grid's
 * own Deleting event calls the delete command and learns whether the user said No through the
 * _deleteCancelled flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using XTClient.Common.Persistence;
using XTDesktop.Windows;
using DalteRen.DataContracts;
using XTViewModel;
using XTViewModel.VMCommand;
using XtUi.Common.Persistence;

namespace XTDesktop.Controls
{
    /// <summary>
    /// Interaction logic for CostList.xaml
    /// </summary>
    public partial class CostList : UserControl
    {
        public CostList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid is bound to a ToList copy of node.Costs, so costs added to the node later only
        /// show after this is called again; with a null node or null Costs the grid keeps its
        /// previous items.
        /// </summary>
        public void SetActNode(UINode node)
        {
            _actNode = node;
            DataContext = node;

            if( node != null && node.Costs != null )
            {
                var source = node.Costs.ToList();

                grdCosts.ItemsSource = source;

                if( node.Costs.Any() )
                {
                    // Selecting the last cost runs on the UI thread after a short delay waited off
                    // the UI thread, so the grid has generated its rows before scrolling to the end.
                    Task.Run(() =>
                                 {
                                     Thread.Sleep(30);
                                     Dispatcher.Invoke(new Action(() =>
                                 {
                                     // The items may have been cleared during the delay, so an
                                     // empty grid is left alone rather than indexed at -1.
                                     if( grdCosts.Items.Count == 0 )
                                         return;

                                     // When the scroll has finished, the callback makes the last
                                     // UICost of the source both selected and current, so the edit
                                     // and show commands, which read SelectedItem, target it at
                                     // once.
                                     grdCosts.ScrollIntoViewAsync( grdCosts.Items[grdCosts.Items.Count - 1],
                                         f => { grdCosts.SelectedItem = grdCosts.ItemsSource.Cast<UICost>().Last(); grdCosts.CurrentItem = grdCosts.ItemsSource.Cast<UICost>().Last(); } );
                                 } ));
                                 } );
                }
            }
        }

        /// <summary>
        /// A column is shown only when its configured entry is enabled and global cost access is
        /// granted, so with HasCostAccess false all seven columns are hidden whatever the column
        /// settings say.
        /// </summary>
        public void DefineColumns()
        {
            try
            {
                var cstCol = VMTools.Default.Columns.CostColumns;
                // Column IDs 1 to 7 map to the grid columns in the order written here, from
                // employee to description.
                grdCosts.Columns["colEmployee"].IsVisible = cstCol.GetColumnByID(1).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colResponsible"].IsVisible = cstCol.GetColumnByID(2).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colDate"].IsVisible = cstCol.GetColumnByID(3).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colCategory"].IsVisible = cstCol.GetColumnByID(4).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colNetCost"].IsVisible = cstCol.GetColumnByID(5).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colGrossCost"].IsVisible = cstCol.GetColumnByID(6).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
                grdCosts.Columns["colDescription"].IsVisible = cstCol.GetColumnByID(7).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess;
            }
            catch( NullReferenceException )
            {
                // A NullReferenceException while reading the column settings deletes the persisted
                // streams and shuts the application down.
                PersistenceHelper.Instance.DeletePersistenceStreams(true);
                Application.Current.Shutdown();
            }
        }

        public void LoadPersist()
        {

        }

        public void SavePersist()
        {

        }

        private void grdCosts_Deleting( object sender, GridViewDeletingEventArgs e )
        {
            // As in SessionList: SelectedItems is passed as the parameter, and answering No in
            // DeleteCostExecuted cancels the grid's own delete so the row stays.
            if( !DeleteCostCommand.CanExecute( grdCosts.SelectedItems, grdCosts ) )
            {
                e.Cancel = true;
                return;
            }

            // The flag is reset before each run because DeleteCostExecuted only ever sets it to
            // true, so a No from an earlier deletion would otherwise cancel this one.
            _deleteCancelled = false;

            DeleteCostCommand.Execute( grdCosts.SelectedItems, grdCosts );
            e.Cancel = _deleteCancelled;
            // Handled is set even when the delete goes ahead, since the cost has already been
            // removed through CostDeleteCommandUI.
            e.Handled = true;
        }

        private void grdCosts_RowActivated( object sender, RowEventArgs e )
        {
            // When editing is not allowed, the row opens read-only.
            if( EditCostCommand.CanExecute( null, grdCosts ) ) EditCostCommand.Execute( null, grdCosts );
            else ShowCostCommand.Execute( null, grdCosts );
        }

        /// <summary>
        /// Right-clicking a row makes it selected and current before the menu shows, so menu
        /// commands that read SelectedItem act on the clicked row and not on the previous
        /// selection.
        /// </summary>
        private void ctxCosts_Opened( object sender, RoutedEventArgs e )
        {
            var ctxMenu = (RadContextMenu)sender;
            var rowSelected = ctxMenu.GetClickedElement<GridViewRow>();

            if( rowSelected != null )
            {
                rowSelected.IsSelected = rowSelected.IsCurrent = true;
                var cellSelected = ctxMenu.GetClickedElement<GridViewCell>();

                if( cellSelected != null ) cellSelected.IsCurrent = true;
            }
        }

        #region Command CreateCost

        public static RoutedCommand CreateCostCommand
        {
            get { return createCostCommand; }
        }
        private static RoutedCommand createCostCommand = new RoutedCommand();

        private void CreateCostCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            // In the designer the handler returns without setting CanExecute, which leaves WPF's
            // default of false.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            // Costs can only be added to a node that has a parent and no children, and only when
            // its list data allows it.
            e.CanExecute = _actNode.ListData.CanAddCost && _actNode.Parent != null && _actNode.Childs.Count == 0;
        }

        /// <summary>
        /// Relies on CreateCostCanExecute having ensured _actNode is set. The new cost starts with
        /// the package's current progress and is only added if the dialog returns true.
        /// </summary>
        private void CreateCostExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            CostWindow win = new CostWindow();
            UICost createCost = new UICost(new CostData { PackageProgress = _actNode.Package.Progress }, _actNode);

            win.Owner = MainWindow.GetInstance();
            win.ShowCreate(createCost);
            if( win.DialogResult.GetValueOrDefault() )
            {
                // The node is refreshed without cascading before the add command and again with
                // cascading after it.
                _actNode.Refresh( cascadeChileds: false, notifyParent: false );
                try
                {
                    UIApplication.ExecuteCommand( new CostAddCommandUI( createCost ) );
                }
                catch( Exception ex )
                {
                    // An exception from the add command is passed to App.HandleException, and the
                    // refresh and reselection below still run.
                    App.HandleException( ex );
                }
                _actNode.Refresh( cascadeChileds: true, notifyParent: false );

                MainWindow.GetInstance().NodeSelected( _actNode );
            }
            // Clearing Owner after the modal dialog closes drops the window's link to the main
            // window.
            win.Owner = null;
            e.Handled = true;
        }

        #endregion

        #region Command DeleteCost

        public static RoutedCommand DeleteCostCommand
        {
            get { return deleteCostCommand; }
        }
        private static RoutedCommand deleteCostCommand = new RoutedCommand();

        /// <summary>
        /// The parameter is the grid's SelectedItems when called from grdCosts_Deleting; if it is
        /// not a Collection&lt;object&gt;, the grid's SelectedItems is read directly.
        /// </summary>
        private void DeleteCostCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            var selectedItems = e.Parameter as Collection<object>;
            if( selectedItems == null )
            {
                selectedItems = this.grdCosts.SelectedItems;
            }

            if( _actNode == null || selectedItems == null || selectedItems.Count() == 0 )
            {
                e.CanExecute = false;
                return;
            }


            // Only the first selected cost decides: with two rows selected, where the first has no
            // CannotEditReason and the second has one, delete is still enabled.
            e.CanExecute = string.IsNullOrEmpty( ( (UICost)selectedItems.First() ).Cost.CannotEditReason );
        }

        /// <summary>
        /// Only the first selected item is deleted, even when several rows are selected.
        /// </summary>
        private void DeleteCostExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            var selectedItems = e.Parameter as Collection<object>;
            if( selectedItems == null )
            {
                selectedItems = this.grdCosts.SelectedItems;
            }

            if( selectedItems == null )
            {
                e.Handled = true;
                return;
            }

            UICost selectedCost = selectedItems.First() as UICost;
            if( selectedCost != null )
            {
                if( MessageBox.Show( CommonStrings.Strings.Caption_Costs + Environment.NewLine +
                    CommonStrings.Strings.Phrase_DeleteObject,
                    CommonStrings.Strings.Header_ObjectDelete, MessageBoxButton.YesNo ) == MessageBoxResult.No )
                {
                    e.Handled = true;
                    // grdCosts_Deleting reads this flag after Execute returns and cancels the
                    // grid's removal of the row.
                    _deleteCancelled = true;
                    return;
                }
                try
                {
                    UIApplication.ExecuteCommand( new CostDeleteCommandUI( selectedCost ) );
                }
                catch( Exception ex )
                {
                    App.HandleException( ex );
                }
                // The node is refreshed and reselected even if the delete command threw and was
                // handled above.
                _actNode.Refresh( cascadeChileds: false, notifyParent: false );

                MainWindow.GetInstance().NodeSelected( _actNode );
            }

            e.Handled = true;
        }

        #endregion

        #region Command EditCost

        public static RoutedCommand EditCostCommand
        {
            get { return editCostCommand; }
        }
        private static RoutedCommand editCostCommand = new RoutedCommand();

        /// <summary>
        /// Unlike delete, edit looks only at the grid's single SelectedItem and ignores the command
        /// parameter.
        /// </summary>
        private void EditCostCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            UICost actCost = (UICost)this.grdCosts.SelectedItem;
            if (actCost == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = string.IsNullOrEmpty( actCost.Cost.CannotEditReason );
        }

        private void EditCostExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            UICost taskCost = (UICost)this.grdCosts.SelectedItem;
            if( taskCost != null )
            {
                // The dialog edits a clone wrapped in a new UICost on the same node, so cancelling
                // the dialog leaves the listed cost untouched.
                UICost editCost = new UICost( taskCost.Cost.Clone(), taskCost.UINode );
                CostWindow win = new CostWindow();
                win.Owner = MainWindow.GetInstance();
                win.ShowEdit( editCost );
                if( win.DialogResult.GetValueOrDefault() )
                {
                    try
                    {
                        UIApplication.ExecuteCommand( new CostEditCommandUI( editCost ) );
                        // The original is updated only after the edit command succeeds; if the
                        // command throws, the listed cost keeps its old values.
                        taskCost.Update( editCost.Cost );
                    }
                    catch( Exception ex )
                    {
                        App.HandleException( ex );
                    }

                    MainWindow.GetInstance().NodeSelected( _actNode );
                }
                win.Owner = null;
            }
            e.Handled = true;
        }

        #endregion

        #region Command ShowCost

        public static RoutedCommand ShowCostCommand
        {
            get { return showCostCommand; }
        }
        private static RoutedCommand showCostCommand = new RoutedCommand();

        /// <summary>
        /// Viewing needs only a node and a selected cost and ignores CannotEditReason, which lets
        /// grdCosts_RowActivated fall back to it for costs that cannot be edited.
        /// </summary>
        private void ShowCostCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            UICost showCost = (UICost)this.grdCosts.SelectedItem;
            if (showCost == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private void ShowCostExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            UICost taskCost = (UICost)this.grdCosts.SelectedItem;
            if( taskCost != null )
            {
                CostWindow win = new CostWindow();                
                win.Owner = MainWindow.GetInstance();
                // The read-only view is given the listed cost itself, not a clone.
                win.ShowReadOnly( taskCost );
                win.Owner = null;
            }
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// If the save dialog is cancelled nothing is written. Otherwise FileMode.Create overwrites
        /// any existing file, and Process.Start then opens the file with the program registered for
        /// its extension.
        /// </summary>
        private void commandExcelExportExecuted( object sender, ExecutedRoutedEventArgs args )
        {
            var dialog = new Microsoft.Win32.SaveFileDialog {DefaultExt = ".xml", Filter = "Excel Files (.xml)|*.xml", InitialDirectory = AppSettings.Instance.ExportPath};
            var result = dialog.ShowDialog(MainWindow.GetInstance());

            // Process save file dialog box results 
            if (result != true) return;

            // Save document 
            var filename = dialog.FileName;

            using (Stream stream = new FileStream(filename, FileMode.Create))
            {
                // The grid is written as ExcelML with column headers.
                grdCosts.Export(stream, new GridViewExportOptions { Format = ExportFormat.ExcelML, ShowColumnHeaders = true });
            }
            Process.Start(filename);
        }
        #region VARS

        public static RoutedCommand commandExcelExport
        {
            get { return _commandExcelExport; }
        }
        private static RoutedCommand _commandExcelExport = new RoutedCommand();


        /// <summary>
        /// Stays null until SetActNode is called with a node; every CanExecute handler checks it
        /// before anything else, which keeps the Executed handlers from seeing null.
        /// </summary>
        UINode _actNode;
        /// <summary>
        /// Set to true only by DeleteCostExecuted when the user answers No, and reset by
        /// grdCosts_Deleting before each delete.
        /// </summary>
        private bool _deleteCancelled;

        #endregion
    }
}
