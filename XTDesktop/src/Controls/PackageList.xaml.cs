/*
 * Displays the child nodes of a UINode in the grdNodes grid, with edit and delete commands acting
 * on the grid's selection. SetDataContext swaps in a node, rebinds the grid and runs the selection
 * handler directly so the hour totals match the new node, then clears module commands from the
 * context menu. Each selection change adds client module commands for the selected nodes and
 * recomputes six summed hour strings, which are static and announced through
 * StaticPropertyChanged. Column visibility follows the package column settings, and the grid
 * layout is saved and restored through one static PersistenceManager under the key "NodeListGrid".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Telerik.Windows.Controls;
using XTDesktop.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Persistence.Services;
using XTViewModel;

namespace XTDesktop.Controls
{
    /// <summary>
    /// Interaktionslogik für PackageList.xaml
    /// </summary>
    public partial class PackageList : UserControl
    {
        /// <summary>
        /// Static, so one command object serves every PackageList instance; the CanExecute and
        /// Executed handlers below decide when each is available and what it does.
        /// </summary>
        public static RoutedCommand EditNodeCommand { get; set; } = new RoutedCommand();
        public static RoutedCommand DeleteNodeCommand { get; set; } = new RoutedCommand();

        private void EditNodeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null selection or a selected item of another type disables the command.
            e.CanExecute = grdNodes.SelectedItem is XTViewModel.UINode;
        }

        private void EditNodeExecuted(object sender, ExecutedRoutedEventArgs e)
        {   
            if (grdNodes.SelectedItem is XTViewModel.UINode)
            {
                var sNode = grdNodes.SelectedItem as XTViewModel.UINode;
                // Only the single SelectedItem is edited, even when several rows are selected.
                Windows.MainWindow.GetInstance().StartEdit(sNode);
            }
            // Set whether or not a node was edited, so the command stops routing here.
            e.Handled = true;
        }

        private void DeleteNodeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grdNodes.SelectedItem is XTViewModel.UINode;
        }

        private async void DeleteNodeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // If the user answers No, nothing is deleted and e.Handled stays false.
            if (MessageBox.Show(CommonStrings.Strings.Phrase_DeleteMultipleObjects, CommonStrings.Strings.Header_ObjectDelete, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                e.Handled = true;
                Windows.MainWindow.GetInstance().busyIndicator.IsBusy = true;
                // Collects the selected UINodes into a separate list, so the loop below works on a
                // fixed list rather than on the grid's live SelectedItems collection.
                List<UINode> sel = new List<UINode>();
                foreach (var node in grdNodes.SelectedItems)
                {
                    if (node is XTViewModel.UINode) { sel.Add(node as XTViewModel.UINode); }
                }
                try
                {
                    foreach (var node in sel)
                    {
                        // Each node is deleted through its own command; an exception skips every
                        // node after the failing one.
                        UIApplication.ExecuteCommand(new XTViewModel.VMCommand.PackageDeleteCommandUI(node));
                    }
                }
                catch (Exception exc)
                {
                    App.HandleException(exc);
                    Windows.MainWindow.GetInstance().busyIndicator.IsBusy = false;
                    // After a failure, package methods are renewed on server instance 0 before the
                    // list is refreshed.
                    CurrentBackend.CurrentServer.Instance(0).Server.RenewPackageMethods();
                }
                try
                {
                    // The refresh also runs after a failed deletion. If DataContext is not a
                    // UINode, the return still passes through the finally block, which clears the
                    // busy indicator.
                    UINode parentNode = this.DataContext as XTViewModel.UINode;
                    if (parentNode == null)
                    {
                        return;
                    }
                    parentNode.SyncChilds(false);
                }
                finally
                {
                    Windows.MainWindow.GetInstance().busyIndicator.IsBusy = false;
                }
            }
        }

        // Declare the static event using EventHandler<T>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        // The class can indicate that any or all properties have
        // been changed by using either null or String.Empty.
        internal static void NotifyStaticPropertyChanged(string info)
           => StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(info));


        /// <summary>
        /// Static, so every PackageList shares one persistence manager.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();
        

        /// <summary>
        /// Totals for the selection, or for all children when nothing is selected. They are set in
        /// grdNodes_SelectionChanged and announced together through NotifyStaticPropertyChanged.
        /// </summary>
        public static string DebitHoursSumText { get; set; }
        public static string CreditHoursSumText { get; set; }
        public static string CalculatedHoursSumText { get; set; }
        public static string OfferedHoursSumText { get; set; }
        public static string PreparedHoursSumText { get; set; }
        public static string BilledHoursSumText { get; set; }



        public PackageList()
        {
            InitializeComponent();
        }

        public void SetDataContext(XTViewModel.UINode node)
        {
            // The grid shows as busy for the whole rebind.
            this.grdNodes.IsBusy = true;

            this.DataContext = node;
            this.grdNodes.Rebind();
            // Passing null is allowed because the handler never reads its event args; this
            // recomputes the totals for the new node.
            this.grdNodes_SelectionChanged(this, null);
            // Removes the context menu entries for both command types, including any that the
            // selection handler just added.
            foreach (var cmd in XtUi.Common.ClientModuleManager.Instance.GetCommands(DalteRen.Modules.CommandType.CommandOnSinglePackage, DalteRen.Modules.CommandType.Local_MultipleNodes))
            {
                XtUi.Common.UITools.ClearModuleCommand(cmd, this.ctxNodeList);
            }

            this.grdNodes.IsBusy = false;

        }

 

        private void RadGridView_RowActivated(object sender, Telerik.Windows.Controls.GridView.RowEventArgs e)
        {
            var node = e.Row.Item as XTViewModel.UINode;
            // Activating a row selects that row's node in the main window.
            Windows.MainWindow.GetInstance().SelectVisibleNode(node);
        }


        public void DefineColums()
        {
            // colName is always shown; every other column follows the Enabled flag of the setting
            // with the ID passed to GetColumnByID.
            var colset = XTViewModel.VMTools.Default.Columns.PackageColumns;
            this.grdNodes.Columns["colName"].IsVisible = true;
            this.grdNodes.Columns["colDescription"].IsVisible = colset.GetColumnByID(6).Enabled;
            this.grdNodes.Columns["colDebitHours"].IsVisible = colset.GetColumnByID(8).Enabled;
            this.grdNodes.Columns["colCreditHours"].IsVisible = colset.GetColumnByID(9).Enabled;
            this.grdNodes.Columns["colCalculatedHours"].IsVisible = colset.GetColumnByID(17).Enabled;
            this.grdNodes.Columns["colOfferedHours"].IsVisible = colset.GetColumnByID(16).Enabled;
            this.grdNodes.Columns["colPreparedHours"].IsVisible = colset.GetColumnByID(19).Enabled;
            this.grdNodes.Columns["colBilledHours"].IsVisible = colset.GetColumnByID(20).Enabled;
        }

        public void LoadPersist()
        {
            // Must read the same key that SavePersist writes, or the saved layout is never found.
            _persistManager.Load(this.grdNodes, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream("NodeListGrid"));
        }

        public void SavePersist()
        {
            XtUi.Common.Persistence.PersistenceHelper.Instance.SaveStream("NodeListGrid", _persistManager.Save(this.grdNodes));
        }

        private void grdNodes_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            //refresch selection info in statusbar

            var selNodes = this.grdNodes.SelectedItems.OfType<XTViewModel.UINode>().ToList();



            //add client commands
            if (selNodes.Any())
            {
                // The current selection becomes the target list for each added module command.
                foreach (var cmd in XtUi.Common.ClientModuleManager.Instance.GetCommands(DalteRen.Modules.CommandType.CommandOnSinglePackage, DalteRen.Modules.CommandType.Local_MultipleNodes))
                {
                    XtUi.Common.UITools.AddModuleCommand(cmd, this.ctxNodeList, selNodes);
                }
            }


            //if no node is selected use full package-list
            if (!selNodes.Any() && this.DataContext is XTViewModel.UINode)
            {
                // This fallback feeds only the totals; module commands were added above for an
                // actual selection alone.
                selNodes = (this.DataContext as XTViewModel.UINode).Childs.ToList();
            }

            if (selNodes.Any())
            {
                //build infoText
                DebitHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.DebitHours), false);
                CreditHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.CreditHours), false);
                // Offered and calculated hours can be null and count as 0, so values 2, null and 3
                // sum to 5.
                OfferedHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.OfferedHours??0), false);
                CalculatedHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.CalculatedHours??0), false);
                PreparedHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.PreparedHours), false);
                BilledHoursSumText = DalteRen.InterfaceTools.DurationToStr(selNodes.Sum(n => n.Package.BilledHours), false);
            }
            else
            {
                // Reached when nothing is selected and the node has no children (or is not a
                // UINode), so every total becomes empty.
                DebitHoursSumText = CreditHoursSumText = CalculatedHoursSumText = OfferedHoursSumText = PreparedHoursSumText = BilledHoursSumText = String.Empty;
            }

            // An empty property name tells listeners that all static totals may have changed.
            NotifyStaticPropertyChanged(String.Empty);


      
        }
    }
}
