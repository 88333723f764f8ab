/*
 * Expanded property panel of the node form: it shows wages, progress, responsible person,
 * priority, project number, web access and billing options, and lets the user copy wages from the
 * parent node. SetDataContext binds a node, loads its wages into the wage grid and enables billing
 * options by the node's rules. DefineColumns shows or hides fields according to which package
 * columns are enabled and what the licence and cost access allow. DoBequeathResponsible can be
 * read from any thread because it marshals to the dispatcher.
 */
using System.ComponentModel;
using System.Windows;

using XTClient.Common;

using DalteRen.DataContracts;
using DalteRen.Shared;

using XTViewModel;

using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using XTUpdate;

namespace XTDesktop.Controls
{
    public partial class NodeExpandedProperties : UserControl
    {

        /// <summary>
        /// Routed command behind the inherit-wages button; the two handlers below enable it only
        /// for a bound node that is not the root.
        /// </summary>
        public static RoutedCommand InheritWagesCommand = new RoutedCommand();

        private void InheritWagesCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var node = (UINode)this.DataContext;
            args.CanExecute = false;
            if(node == null)
                return;
            args.CanExecute = !node.isRoot;
        }

        private void InheritWagesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var node = (UINode)this.DataContext;
            if (node == null) return;
            if (node.isRoot) return;
            // Each parent wage is added only if no wage with the same AutoID is already in the
            // grid, so repeated use adds nothing twice: with parent IDs 1, 2 and 3 and grid ID 2,
            // only 1 and 3 are added.
            foreach (var wage in node.Parent.ListData.Wages)
            {
                if (!this.ctlWages.Value.Any(wag => wag.AutoID == wage.AutoID))
                {
                    this.ctlWages.Value.InsertEntry(wage);
                    this.ctlWages.RefreshItemsSource();
                }
            }
        }

        public bool DoBequeathResponsible
        {
            get
            {
                var value = false;
                // Reads the editor's flag through the dispatcher because the node form evaluates
                // this while saving on a worker thread.
                this.Dispatcher.Invoke(() => value = this.edtResponsible.Bequeath);
                return value;
            }
        }

        public NodeExpandedProperties()
        {
            InitializeComponent();
        }

        internal void DefineColumns()
        {
            // Each field is tied to a package column by numeric ID and shown only when that column
            // is enabled; hidden fields keep their layout space.
            var PackageColumns = VMTools.Default.Columns.PackageColumns;

            this.edtMemo.Visibility = PackageColumns.GetColumnByID(7).Enabled ? Visibility.Visible : Visibility.Hidden;
            // The wage grid and the inherit button need both of their columns to be enabled.
            this.ctlWages.Visibility = PackageColumns.GetColumnByID(5).Enabled && PackageColumns.GetColumnByID(4).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.btnInheritWages.Visibility = PackageColumns.GetColumnByID(5).Enabled && PackageColumns.GetColumnByID(4).Enabled ? Visibility.Visible : Visibility.Hidden;

            this.lblProgress.Visibility = this.edtProgress.Visibility = PackageColumns.GetColumnByID(15).Enabled ? Visibility.Visible : Visibility.Hidden; ;
            this.lblResponsible.Visibility = this.edtResponsible.Visibility = PackageColumns.GetColumnByID(61).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.lblPriority.Visibility = this.edtPriority.Visibility = PackageColumns.GetColumnByID(11).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.lblProjectNo.Visibility = this.edtProjectNo.Visibility = PackageColumns.GetColumnByID(12).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.lblWebAccess.Visibility = this.chkWebAccess.Visibility = XTViewModel.VMTools.Licence.WebEnabled ? Visibility.Visible : Visibility.Hidden;

            // Billing radio buttons are collapsed rather than hidden, so they give up their layout
            // space.
            if (PackageColumns.GetColumnByID(18).Enabled)
            {
                this.rdbHoursBilltypeCredit.Visibility = Visibility.Visible;
                this.rdbHoursBilltypeMixed.Visibility = Visibility.Visible;
                this.rdbHoursBilltypeNone.Visibility = Visibility.Visible;
                this.rdbHoursBilltypeOffered.Visibility = Visibility.Visible;
            }
            else
            {
                this.rdbHoursBilltypeCredit.Visibility = Visibility.Collapsed;
                this.rdbHoursBilltypeMixed.Visibility = Visibility.Collapsed;
                this.rdbHoursBilltypeNone.Visibility = Visibility.Collapsed;
                this.rdbHoursBilltypeOffered.Visibility = Visibility.Collapsed;
            }

            // Cost billing options additionally require cost access.
            if (PackageColumns.GetColumnByID(56).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess)
            {
                this.rdbCostBilltypeCredit.Visibility = Visibility.Visible;
                this.rdbCostsBilltypeMixed.Visibility = Visibility.Visible;
                this.rdbCostsBilltypeNone.Visibility = Visibility.Visible;
                this.rdbCostBilltypeOffered.Visibility = Visibility.Visible;
            }
            else
            {
                this.rdbCostBilltypeCredit.Visibility = Visibility.Collapsed;
                this.rdbCostsBilltypeMixed.Visibility = Visibility.Collapsed;
                this.rdbCostsBilltypeNone.Visibility = Visibility.Collapsed;
                this.rdbCostBilltypeOffered.Visibility = Visibility.Collapsed;
            }

            // Cost lock boxes also require cost access; hours lock boxes depend on their columns
            // only.
            this.chkCostCreditLock.Visibility = PackageColumns.GetColumnByID(58).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.chkCostDebitLock.Visibility = PackageColumns.GetColumnByID(57).Enabled && VMTools.Default.Columns.GlobalAccess.HasCostAccess ? Visibility.Visible : Visibility.Hidden;
            this.chkHoursCreditLock.Visibility = PackageColumns.GetColumnByID(163).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.chkHoursDebitLock.Visibility = PackageColumns.GetColumnByID(164).Enabled ? Visibility.Visible : Visibility.Hidden;
        }

        public void SetDataContext(UINode node)
        {
            this.DataContext = node;
            if (node is INotifyPropertyChanged npc)
            {
                npc.PropertyChanged += notify_PropertyChanged;
            }

            // Hidden when no node is bound, collapsed for read-only nodes; DefineColumns also sets
            // this button's visibility, so whichever runs later decides.
            this.btnInheritWages.Visibility = Visibility.Hidden;
            if (node != null)
            {
                // The grid edits a WageList built from the node's wages; the node form copies the
                // grid's value back into the node before saving.
                this.ctlWages.Value = new WageList(node.ListData.Wages);
                this.btnInheritWages.Visibility = node.IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
                edtResponsible.ResetBequeath();
            }
            this.SetEditables();
        }

        private void notify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Enables the credit, none and offered options for hours and costs by the node's rules;
        /// the mixed options and read-only nodes are left unchanged.
        /// </summary>
        private void SetEditables()
        {
            if (!(this.DataContext is UINode node))
                return;

            if (!node.IsReadOnly)
            {
                var allowEditHours = node.AllowEditHoursBilltype();
                this.rdbHoursBilltypeCredit.IsEnabled = allowEditHours;
                this.rdbHoursBilltypeNone.IsEnabled = allowEditHours;
                this.rdbHoursBilltypeOffered.IsEnabled = allowEditHours;

                var allowEditCost = node.AllowEditCostBilltype();
                this.rdbCostBilltypeCredit.IsEnabled = allowEditCost;
                this.rdbCostsBilltypeNone.IsEnabled = allowEditCost;
                this.rdbCostBilltypeOffered.IsEnabled = allowEditCost;
            }
        }

    }
}
