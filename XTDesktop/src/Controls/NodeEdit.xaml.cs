/*
 * Hosts the form that edits an existing node or creates a new one, and saves it through the
 * application's command pipeline. StartEdit or StartCreate binds a node to both property panels
 * and builds one tab per module property UI; one of them must run before any save, since the save
 * path reads the stored node. Saving copies the wage grid into the node, validates its package,
 * runs a create or edit command, then lets each module tab save its own changes. The OK button
 * runs the save on a worker thread, so every UI access in the save path goes through the
 * dispatcher. Finished reports the saved node, or null on cancel, together with the mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

using Telerik.Windows.Controls;

using XTClient.Common;
using DalteRen.DataContracts;
using DalteRen.Modules;
using XTViewModel;
using XTViewModel.VMCommand;

namespace XTDesktop.Controls
{
    public partial class NodeEdit : UserControl
    {
        /// <summary>
        /// Receives the saved node, or null when the user cancelled, plus whether the form was in
        /// create mode.
        /// </summary>
        public delegate void FinishedHandler(UINode changedNode, bool createMode);

        protected bool _createMode;
        protected UINode _node;
        /// <summary>
        /// Package progress when editing started, compared on save to decide whether to ask about
        /// adapting child progress; only StartEdit sets it.
        /// </summary>
        protected short _initialProgress;

        public event FinishedHandler Finished;

        public bool DoBequeathEmployees => this.ctlProperties.DoBequeathEditors;

        public bool DoBequeathResponsible => this.ctlExpandedProperties.DoBequeathResponsible;

        /// <summary>
        /// Returns the node's FlatCone result with its wages replaced by the wage grid's current
        /// value, so grid edits are included without writing them into the stored node.
        /// </summary>
        public UINode NodeFromForm
        {
            get
            {
                var cone = this._node.FlatCone();
                cone.ListData.Wages = (ICollection<WageData>)ctlExpandedProperties.ctlWages.Value;
                return cone;
            }
        }

        public NodeEdit()
        {
            InitializeComponent();
        }

        public void StartEdit(UINode node)
        {
            this._node = node;
            // Edit mode refreshes the node before binding so the panels show current data; create
            // mode skips this step.
            node.RefreshData(false, false);
            this.ctlProperties.SetDataContext(node);
            this.ctlExpandedProperties.SetDataContext(node);
            this.DataContext = node;
            this.lblHeader.Content = CommonStrings.Strings.Header_EditNode;
            // Set before the tabs are built, because CreateNodeModuleTabs picks the module control
            // mode from this flag.
            this._createMode = false;
            this._initialProgress = node.Package.Progress;
            this.CreateNodeModuleTabs(node);
        }

        public void StartCreate(UINode node)
        {
            this._node = node;
            this.ctlProperties.SetDataContext(node);
            this.ctlExpandedProperties.SetDataContext(node);
            this.DataContext = node;
            this.lblHeader.Content = CommonStrings.Strings.Header_CreateNode;
            this._createMode = true;
            this.CreateNodeModuleTabs(node);
        }
        /// <summary>
        /// Validates and saves the node; isHandled ends false on a validation failure, a declined
        /// prompt or any caught exception. It may run on a worker thread, hence every UI access
        /// goes through the dispatcher.
        /// </summary>
        private void InternalSave(out bool isHandled)
        {
            bool doClose = true;
            bool handled = true;
            List<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // An invalid package returns before the try block, so the finally block does not run;
            // the busy indicator is cleared here instead and Finished is not raised.
            if (!Validator.TryValidateObject(_node.Package, new ValidationContext(_node.Package), validationResults, true))
            {
                string errMessage = string.Join("\n", validationResults);
                this.Dispatcher.Invoke(() => { this.busyIndicator.IsBusy = false; MessageBox.Show(errMessage, CommonStrings.Strings.Caption_ValidationError); });
                isHandled = false;
                return;
            }
            try
            {
                if (this._createMode)
                {
                    var uiCmd = new PackageCreateCommandUI(_node);
                    this.Dispatcher.Invoke(() => { UIApplication.ExecuteCommand(uiCmd); });
                }
                else
                {
                    // The user is asked only when editing changed the progress of a node with
                    // children; answering No returns without saving, and the finally block still
                    // clears the busy indicator without raising Finished.
                    if (_node.Package.Progress != _initialProgress && _node.Package.HasChilds)
                    {
                        MessageBoxResult boxResult = MessageBoxResult.No;
                        this.Dispatcher.Invoke<MessageBoxResult>(() => boxResult = MessageBox.Show(CommonStrings.Strings.Phrase_AdaptChildProgressRequest, CommonStrings.Strings.Header_Request, MessageBoxButton.YesNo));
                        if (boxResult == MessageBoxResult.No)
                        {
                            isHandled = false;
                            doClose = false;
                            return;
                        }
                    }
                    var uiCmd = new PackageEditCommandUI(_node, this.DoBequeathEmployees, this.DoBequeathResponsible);
                    this.Dispatcher.Invoke(() => { UIApplication.ExecuteCommand(uiCmd); });
                }
                // Module tabs save after the package command has run, each on the UI thread.
                foreach (var propTab in XtUi.Common.ClientModuleManager.Instance.GetModuleUI(DalteRen.Modules.UIType.PropertyInPropertyGrid2, DalteRen.Modules.UIType.SmallTab))
                {
                    this.Dispatcher.Invoke(() => propTab.SaveChanges(_node));
                }
            }
            catch (ArgumentException ex)
            {
                // Argument errors are shown as validation errors, while any other exception goes
                // to the application's handler.
                this.Dispatcher.Invoke(() => { this.busyIndicator.IsBusy = false; MessageBox.Show(ex.Message, CommonStrings.Strings.Caption_ValidationError); });
                isHandled = false;
                doClose = false;
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() => App.HandleException(ex));
                doClose = false;
            }
            finally
            {
                // Always clears the busy indicator; Finished is raised only when no exception was
                // caught and the child-progress prompt was not declined.
                this.Dispatcher.Invoke(() =>
                    {
                        this.busyIndicator.IsBusy = false;
                        if (doClose)
                            Finished?.Invoke(_node, _createMode);
                        else
                            handled = false;
                    });
            }
            isHandled = handled;
        }

        public void SaveChanges()
        {
            // Copies the wage grid into the node first, since the save validates and sends the
            // node itself; this path saves on the calling thread.
            this._node.ListData.Wages = (ICollection<WageData>) this.ctlExpandedProperties.ctlWages.Value;
            this.busyIndicator.IsBusy = true;
            FocusManager.SetFocusedElement(pnlOkCancelButtons, btnSave);
            InternalSave(out bool _);
        }

        public void CancelChanges()
        {
            // A null node tells the listener that nothing was saved.
            Finished?.Invoke(null, _createMode);
        }

        private void CreateNodeModuleTabs(UINode actNode)
        {
            foreach (var propTab in XtUi.Common.ClientModuleManager.Instance.GetModuleUI(DalteRen.Modules.UIType.PropertyInPropertyGrid2, DalteRen.Modules.UIType.SmallTab))
            {
                // Tabs are keyed by this name, so a second call reuses existing tabs instead of
                // adding duplicates; a reused tab keeps the header it was created with.
                string strName = "Pane" + propTab.GetUIID();
                string strHeader = propTab.GetUIHeader(actNode);
                RadTabItem tabItem = null;
                foreach (RadTabItem item in this.tabctlModules.Items)
                {
                    if (item.Name == strName)
                    {
                        tabItem = item;
                    }
                }

                if (tabItem == null)
                {
                    tabItem = new RadTabItem { Header = strHeader, Name = strName };
                    this.tabctlModules.Items.Add(tabItem);
                }

                var control = propTab.GetUIControl(actNode, this._createMode ? UIMode.Create : UIMode.Change) as UserControl;
                // Content is replaced on each call with a fresh control in Create or Change mode.
                tabItem.Content = control;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Finished?.Invoke(null, _createMode);
        }

        public void DefineColumns()
        {
            this.ctlProperties.DefineColumns();
            this.ctlExpandedProperties.DefineColumns();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this._node.ListData.Wages = (ICollection<WageData>)this.ctlExpandedProperties.ctlWages.Value;
            this.busyIndicator.IsBusy = true;
            Keyboard.Focus(sender as RadButton);
            bool isHandled = true;
            // The save runs on a worker thread so the UI stays responsive while the busy indicator
            // shows.
            Task.Run(() => InternalSave(out isHandled));
            e.Handled = isHandled;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The properties panel restores its persisted settings on load and stores them again
            // on unload.
            this.ctlProperties.LoadPersist();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ctlProperties.SavePersist();
        }
    }
}
