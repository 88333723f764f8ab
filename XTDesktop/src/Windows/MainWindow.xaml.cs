/*
 * Runs the application after login: a tree selection flows through NodeSelected into the packages,
 * sessions and costs controls, the module panes and the module commands. Window_Loaded builds one
 * pane per module view, restores the docking layout and the saved grid states, then selects no
 * node; Window_Closing lets the modules object, saves the same state and logs out. _actNode, set
 * only by NodeSelected, is the node every menu handler works on, and most handlers call
 * NodeSelected again afterwards to refresh the views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Modules;
using XTClient.Common;
using XTClient.Common.Persistence;
using XTDesktop.Controls;
using XTViewModel;
using XTViewModel.VMCommand;
using XtUi.Common;
using XtUi.Common.Persistence;

namespace XTDesktop.Windows
{
    /// <summary>
    /// The shell after login: node tree, the selected node's packages, sessions, costs and module views, the
    /// entries that open every other window, and the places of the modules' commands.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Persistence key of the docking layout: written on closing, read on loading.
        /// </summary>
        private const string DockingLayoutKey = "MainWindow_DockingLayout";
        /// <summary>
        /// The one shared instance, created on the first GetInstance call.
        /// </summary>
        private static MainWindow _instance;
        /// <summary>
        /// Filled in Window_Loaded; NodeSelected refreshes header and content of each pane.
        /// </summary>
        private readonly Dictionary<IModuleUI, RadPane> _modulePanes = new Dictionary<IModuleUI, RadPane>();
        /// <summary>
        /// The selected node, null when none.
        /// </summary>
        private UINode _actNode;

        private static IXT Server => CurrentServer.Instance().Server;

        public static MainWindow GetInstance() => _instance ?? (_instance = new MainWindow());

        public MainWindow()
        {
            InitializeComponent();
            // Reading Childs loads the projects from the server on first use.
            treeNodes.ItemsSource = RootNode.GetInstance().Childs;
            LoadFavourites();
            // Each session shown gets an icon for every session command of the modules.
            ctlSessions.SessionChanged += session =>
            {
                foreach (var cmd in ClientModuleManager.Instance.GetCommands(CommandType.Session))
                    ctlSessions.AddModuleIcon(cmd, session);
            };
            // Posted through the Dispatcher, so OpenPath runs on this window's thread whatever
            // thread raised the event.
            NamedPipeHelper.PathReceived += path => Dispatcher.BeginInvoke(new Action(() => OpenPath(path)));
            DragDropManager.AddDragInitializeHandler(treeNodes, treeNodes_DragInitialize);
        }

        #region members called by the controls and the modules

        /// <summary>
        /// Also called with null, which empties the module panes; the headers are still asked for
        /// with the null node.
        /// </summary>
        public void NodeSelected(UINode node)
        {
            _actNode = node;
            ctlPackages.SetDataContext(node);
            ctlSessions.SetActNode(node);
            ctlCosts.SetActNode(node);
            foreach (var entry in _modulePanes)
            {
                entry.Value.Header = entry.Key.GetUIHeader(node);
                entry.Value.Content = node == null ? null : entry.Key.GetUIControl(node, UIMode.Read);
            }
            // Commands are placed again on each selection, so their parameter follows the new
            // node.
            PlaceModuleCommands(node);
            RefreshLastCommandHeader();
        }

        public void StartEdit(UINode node)
        {
            ShowNodeEdit(edit => edit.StartEdit(node));
        }

        /// <summary>
        /// Expands the path to the node in the tree and selects it.
        /// </summary>
        public void SelectVisibleNode(UINode node)
        {
            // The stack holds the path root first; for C below B below A it yields A, B, C.
            var path = new Stack<UINode>();
            for (var n = node; n != null; n = n.Parent) path.Push(n);
            ItemsControl container = treeNodes;
            foreach (var n in path)
            {
                // Containers of items just expanded exist only after a layout pass.
                container.UpdateLayout();
                container = container.ItemContainerGenerator.ContainerFromItem(n) as TreeViewItem;
                // A node whose container cannot be found stops the walk.
                if (container == null) break;
                // Only the ancestors are expanded, not the node itself.
                if (n != node) ((TreeViewItem)container).IsExpanded = true;
            }
            // Selecting the item raises SelectedItemChanged, which calls NodeSelected; if the item
            // was not reached, NodeSelected is called directly so the views still show the node.
            if (container is TreeViewItem item && item.DataContext == node)
                item.IsSelected = true;
            else
                NodeSelected(node);
        }

        public void RefreshLastCommandHeader()
        {
            string header = UIApplication.GetLastCommandHeader();
            mnuUndo.Header = "Undo " + header;
            // Undo is enabled only when there is a header for a last command.
            mnuUndo.IsEnabled = header != string.Empty;
        }

        public void AddFloatingDockable(RadPane pane, int width, int height)
        {
            var group = new RadPaneGroup();
            group.Items.Add(pane);
            // The new group is docked right at first with the given size.
            dockMain.Items.Add(new RadSplitContainer { Width = width, Height = height, InitialPosition = DockState.DockedRight, Items = { group } });
        }

        #endregion

        #region module placement and lifecycle

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Module views of the selected node get a pane beside packages, sessions and costs.
            foreach (var ui in ClientModuleManager.Instance.GetModuleUI(UIType.SubjectEditor, UIType.Normal, UIType.SmallTab))
            {
                // Panes get their header for no node; NodeSelected replaces it later.
                var pane = new RadPane { Header = ui.GetUIHeader(null), CanUserClose = false };
                // The tag ties the pane to the module view's ID, so a saved layout can place it.
                RadDocking.SetSerializationTag(pane, ui.GetUIID());
                groupNode.Items.Add(pane);
                _modulePanes[ui] = pane;
            }
            var layout = PersistenceHelper.Instance.GetStream(DockingLayoutKey);
            // A stored stream of five bytes or fewer is not loaded, and the layout from XAML
            // stays.
            if (layout.Length > 5)
                dockMain.LoadLayout(layout);
            // Columns are defined before their saved state is loaded.
            ctlPackages.DefineColums();
            ctlSessions.DefineColumns();
            ctlCosts.DefineColumns();
            ctlPackages.LoadPersist();
            ctlSessions.LoadPersist();
            ctlCosts.LoadPersist();
            ClientModuleManager.Instance.LoadPersist();
            // Modules hear of the loaded window only after their persisted state is loaded.
            foreach (var module in ClientModuleManager.Instance.GetModules())
                module.Mod.MainWindowLoaded();
            // Starts with no node: panes empty, commands placed without a node.
            NodeSelected(null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            string reason = ClientModuleManager.Instance.DenyClose();
            // A non-empty reason from the modules asks the user; any answer but Yes keeps the
            // window open and saves nothing.
            if (reason != string.Empty && MessageBox.Show(reason, CommonStrings.Strings.Header_Request, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            ClientModuleManager.Instance.SavePersist();
            ctlPackages.SavePersist();
            ctlSessions.SavePersist();
            ctlCosts.SavePersist();
            // The layout is saved here and read back in Window_Loaded under the same key.
            dockMain.SaveLayout(PersistenceHelper.Instance.GetOrCreateStream(DockingLayoutKey));
            ClientModuleManager.Instance.HandleLogout();
            // The modules handle the logout before the server session ends.
            Server.Logout();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the application, also when other windows are still open.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Menu and command-bar commands work without a node; the node commands get the selected node.
        /// </summary>
        private void PlaceModuleCommands(UINode node)
        {
            foreach (var cmd in ClientModuleManager.Instance.GetCommands(CommandType.Menu, CommandType.CommandBar))
                PlaceCommand(cmd, mnuModules, null);
            foreach (var cmd in ClientModuleManager.Instance.GetCommands(CommandType.Local_SingleNode, CommandType.TypeButton, CommandType.Form))
                PlaceCommand(cmd, ctxTree, node);
        }

        private void PlaceCommand(ClientCommandHandler cmd, ItemsControl menu, object parameter)
        {
            // The command goes into the given menu and into the main toolbar with the same
            // parameter.
            UITools.AddModuleCommand(cmd, menu, parameter);
            UITools.AddModuleIconToToolBar(cmd, parameter, toolbarMain);
            string gesture = cmd.Cmd.GetInputGesture();
            if (string.IsNullOrWhiteSpace(gesture)) return;
            // A binding already made for this command is reused, so repeated placing does not add
            // key bindings; only its parameter is updated to the new node.
            var binding = InputBindings.OfType<KeyBinding>().FirstOrDefault(b => b.Command == cmd);
            if (binding == null)
                InputBindings.Add(binding = new KeyBinding { Command = cmd, Gesture = (KeyGesture)new KeyGestureConverter().ConvertFromString(gesture) });
            binding.CommandParameter = parameter;
        }

        #endregion

        #region tree

        private void treeNodes_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selected item that is not a UINode is treated as no selection.
            NodeSelected(e.NewValue as UINode);
        }

        private void treeNodes_DragInitialize(object sender, DragInitializeEventArgs e)
        {
            // The drag takes the data object of the element under the pointer; anything but a node
            // starts no drag data.
            var node = (e.OriginalSource as FrameworkElement)?.DataContext as UINode;
            if (node == null) return;
            var data = new DataObject();
            // Consumers read the source type and the node under these two keys.
            data.SetData("DragSourceType", DragSourceType.DatabaseTree);
            data.SetData("DraggedData", node);
            e.Data = data;
        }

        /// <summary>
        /// A path handed over by a second start (link), see NamedPipeHelper.
        /// </summary>
        private async void OpenPath(string path)
        {
            // A failed path lookup leaves the window as it is.
            var result = CurrentServer.Instance().PackageMethods.LoadPath(path);
            if (!result.Success) return;
            // After the await, the node found by the leaf ID is expanded to and selected, then the
            // window comes to the front.
            SelectVisibleNode(await LocalContext.Instance().GetUINodeByID(result.LeafID));
            Activate();
        }

        private void ShowNodeEdit(Action<NodeEdit> start)
        {
            var edit = new NodeEdit();
            // The editor is hosted in a modal window centred on this one.
            var window = new Window { Owner = this, Content = edit, Width = 900, Height = 700, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // Finishing always closes the window; only a returned node refreshes the views of the
            // selected node.
            edit.Finished += (node, createMode) =>
            {
                window.Close();
                if (node != null) NodeSelected(_actNode);
            };
            // Columns are defined before the start action loads a node into the editor.
            edit.DefineColumns();
            start(edit);
            window.ShowDialog();
            // The modules hand out one tab control per mode; the closed edit releases it for the next one.
            foreach (RadTabItem item in edit.tabctlModules.Items)
                item.Content = null;
        }

        private void mnuNewNode_Click(object sender, RoutedEventArgs e)
        {
            // The new package starts with one default wage and full read and edit access.
            var lists = new PackageLists { Wages = { InterfaceTools.GetNewDefaultWage() }, AccessPackage = { HasReadAccess = true, HasEditAccess = true } };
            // AutoID -1 marks a package not yet saved; the selected node becomes its parent, or
            // none for a new project.
            var node = new UINode(new PackageData { AutoID = -1, Actual = true }, lists, 0) { Parent = _actNode };
            ShowNodeEdit(edit => edit.StartCreate(node));
        }

        private void mnuEditNode_Click(object sender, RoutedEventArgs e)
        {
            if (_actNode != null) StartEdit(_actNode);
        }

        private void mnuNodeAccess_Click(object sender, RoutedEventArgs e)
        {
            if (_actNode == null) return;
            try
            {
                var accessList = CurrentServer.Instance().PackageMethods.GetNodeAccessList(_actNode.Package.AutoID);
                // The access window opens without blocking this one.
                new NodeAccess { Owner = this }.Show(new VMNodeAccess(_actNode.Package, _actNode.ListData, accessList));
            }
            catch (Exception ex)
            {
                // Server or window errors go to App.HandleException instead of ending the click.
                App.HandleException(ex);
            }
        }

        private void mnuSetProgress_Click(object sender, RoutedEventArgs e)
        {
            if (_actNode == null) return;
            var window = new SetNodeProgressWindow { Owner = this };
            // Only an Ok result from the dialog runs the command.
            if (window.ShowDialog(_actNode) != true) return;
            ExecuteNodeCommand(new PackageSetProgressCommandUI(_actNode, window.edtProgress.Value));
        }

        /// <summary>
        /// Runs a command on the selected node through UIApplication, so that it can be undone.
        /// </summary>
        private void ExecuteNodeCommand(UICommand command)
        {
            // Without a node nothing runs and the views are not refreshed.
            if (_actNode == null) return;
            try
            {
                UIApplication.ExecuteCommand(command);
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
            // Runs also after a failed command, so the views and the undo header match the server
            // again.
            NodeSelected(_actNode);
        }

        private void mnuBequeathDates_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new BequeathDatesCommand(_actNode));
        }

        private void mnuBequeathCustomer_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new BequeathCustomerCommand(_actNode));
        }

        private void mnuBequeathWages_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new BequeathWagesCommand(_actNode));
        }

        private void mnuBequeathEmployees_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new BequeathEmployeesCommand(_actNode));
        }

        private void mnuInheritDates_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new PackageInheritDatesCommandUI(_actNode));
        }

        private void mnuAdjustDates_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new PackageAdjustDatesCommandUI(_actNode));
        }

        private void mnuCalculateDebitValues_Click(object sender, RoutedEventArgs e)
        {
            // The flag is false here and true for setting debit to zero; otherwise both entries
            // run the same command.
            ExecuteNodeCommand(new PackageCalculateDebitValuesCommandUI(_actNode, false));
        }

        private void mnuSetDebitToZero_Click(object sender, RoutedEventArgs e)
        {
            ExecuteNodeCommand(new PackageCalculateDebitValuesCommandUI(_actNode, true));
        }

        #endregion

        #region favourites

        /// <summary>
        /// The favourites tree shows the paths to the user's favourites, expanded down to them.
        /// </summary>
        private void LoadFavourites()
        {
            // The whole favourites tree is rebuilt on each call: at construction and after each
            // add or remove.
            var favourites = UIFavNode.GetFavProjects();
            UIFavNode.AutoExpand(favourites);
            treeFavourites.ItemsSource = favourites;
        }

        private void mnuAddFavourite_Click(object sender, RoutedEventArgs e)
        {
            if (_actNode == null) return;
            CurrentServer.Instance().PackageMethods.AddFavourite(_actNode.Package);
            LoadFavourites();
        }

        private void mnuRemoveFavourite_Click(object sender, RoutedEventArgs e)
        {
            if (_actNode == null) return;
            // Removal takes the package wrapped in a FavouriteNodeData, while adding takes the
            // package itself.
            CurrentServer.Instance().PackageMethods.RemoveFavourite(new FavouriteNodeData { Node = _actNode.Package });
            LoadFavourites();
        }

        #endregion

        #region menu

        private async void mnuUndo_Click(object sender, RoutedEventArgs e)
        {
            // The busy indicator is turned off in finally, also when the undo throws.
            busyIndicator.IsBusy = true;
            try
            {
                // A result of -2 shows the failure message; any other result shows none.
                if (await UIApplication.UndoLastCommand() == -2)
                    MessageBox.Show(CommonStrings.Strings.Caption_ActionFailed, CommonStrings.Strings.Error);
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
            finally
            {
                busyIndicator.IsBusy = false;
            }
            // The project list and the selected node are read again after the undo, also after a
            // failure.
            RootNode.GetInstance().SyncProjects();
            NodeSelected(_actNode);
        }

        private void mnuSettings_Click(object sender, RoutedEventArgs e)
        {
            var userSettings = VMTools.Default.UserSettings;
            var globalSettings = VMTools.Default.GlobalSettings;
            // A cancelled dialog saves nothing.
            if (!new Settings { Owner = this }.OpenSettings(userSettings, globalSettings)) return;
            Server.SaveUserSettings(userSettings);
            // Global settings go to the server only for users with supervisor access; the local
            // settings are saved in any case.
            if (VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess)
                Server.SaveGlobalSettings(globalSettings);
            AppSettings.Save();
        }

        private void mnuUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The server gets the entry assembly's version to report the update state.
            new UpdateDialog { Owner = this }.Show(Server.GetUpdateState(Assembly.GetEntryAssembly().GetName().Version.ToString()));
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void mnuCustomers_Click(object sender, RoutedEventArgs e)
        {
            // These windows are single instances, opened through GetInstance.
            CustomerWindow.GetInstance().OpenWindow();
        }

        private void mnuEmployees_Click(object sender, RoutedEventArgs e)
        {
            EmployeesWindow.GetInstance().OpenWindow();
        }

        private void mnuCostCategories_Click(object sender, RoutedEventArgs e)
        {
            CostCategoryList.GetInstance().OpenWindow();
        }

        #endregion
    }
}
