/*
 * Shows the sessions of the current node in a grid and runs create, delete, edit, show and Excel
 * export through routed commands. Their CanExecute handlers read _actNode and the grid selection.
 * SetActNode must be called first: it stores the node, makes it the DataContext and loads a list
 * copy of its sessions into the grid. After a create, edit or delete goes through, the handler
 * refreshes the node, reselects it through the main window and calls HandleSessions. Selection
 * changes raise SessionChanged and recompute the static HoursSumText. SessionListDataProvider
 * exposes only the session properties whose column is enabled and gives each one its localized
 * header by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Persistence;
using Telerik.Windows.Persistence.Events;
using Telerik.Windows.Persistence.Services;
using XTClient.Common.Persistence;
using XTClient.Common.Resources;
using XTDesktop.Windows;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;
using XTViewModel.VMCommand;
using XtUi.Common;
using XtUi.Common.Persistence;
using File = System.IO.File;
using UserControl = System.Windows.Controls.UserControl;

namespace XTDesktop.Controls
{
    public partial class SessionList : UserControl
    {
        /// <summary>
        /// One manager is shared by every instance, and each constructor adds one more
        /// PropertyRestored subscription to it. LoadPersist and SavePersist both go through this
        /// manager.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();
        /// <summary>
        /// Null until SetActNode runs. While it is null, the delete, edit and show commands report
        /// false, and so does create outside design time.
        /// </summary>
        private UINode _actNode;
        protected Stopwatch sw;
        /// <summary>
        /// DeleteSessionExecuted sets this when the user answers No. grdSessions_Deleting clears it
        /// before executing the command and copies it into e.Cancel afterwards, so the grid's own
        /// delete is cancelled as well.
        /// </summary>
        private bool _deleteCancelled;

        public SessionList()
        {
            InitializeComponent();
            _persistManager.PropertyRestored += _persistManager_PropertyRestored;
        }

        /// <summary>
        /// Static, so one value is shared by all instances. Only grdSessions_SelectionChanged
        /// writes it, and bindings learn of the change through StaticPropertyChanged.
        /// </summary>
        public static string HoursSumText { get; set; }

        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        /// <summary>
        /// WPF bindings listen for a static event with this name and signature. The sender is null
        /// because no instance is involved.
        /// </summary>
        internal static void NotifyStaticPropertyChanged(string info)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(info));
        }

        private void _persistManager_PropertyRestored(object sender, PersistenceEventArgs e)
        {
        }

        public event SelectedSessionChangeHandler SessionChanged;
        public delegate void SelectedSessionChangeHandler(UISession session);

        public void SetActNode(UINode node)
        {
            grdSessions.IsBusy = true; // mit AutoExpandDetail = false, IsBusy = true dauert das Ausblenden 1s und mehr
            _actNode = node;
            DataContext = node; // für Command CanExecute und Excecute
            btnAddSession.IsEnabled = true;

            if (node != null && node.Sessions != null)
            {
                // The grid binds to a copy taken now, so sessions added to node.Sessions later
                // appear only after SetActNode runs again. The code further down also casts this
                // list back to IEnumerable<UISession>.
                var sessions = node.Sessions.ToList();
                grdSessions.ItemsSource = sessions;

                // The wait runs on a pool thread and the grid is accessed on the dispatcher. The 30 ms sleep gives the grid time to pick up the new
                // ItemsSource, and if the grid still has no items the step is skipped. The grid is
                // then scrolled to the last row, and that row becomes the selected and current
                // item.
                if (node.Sessions.Any()) Task.Run(delegate
                {
                    Thread.Sleep(30);
                    Dispatcher.Invoke(() =>
                    {
                        // The count is checked on the dispatcher, after the delay, because the
                        // grid may not have built its items yet.
                        if (grdSessions.Items.Count == 0) return;

                        grdSessions.ScrollIntoViewAsync(grdSessions.Items[grdSessions.Items.Count - 1], delegate
                        {
                            // Scrolling targets the last row in the grid's current view order.
                            // Selection and the current item use the last element of the source
                            // list.
                            grdSessions.SelectedItem = ((System.Collections.Generic.IEnumerable<UISession>)grdSessions.ItemsSource).Last();
                            grdSessions.CurrentItem = ((System.Collections.Generic.IEnumerable<UISession>)grdSessions.ItemsSource).Last();
                        });
                    });
                });
            }

            // This line runs right after the background task is queued, not after the delayed
            // scroll and selection finish.
            grdSessions.IsBusy = false;
        }

        #region CreateSessionCommand

        private static readonly RoutedCommand createSessionCommand = new RoutedCommand();

        public static RoutedCommand CreateSessionCommand => createSessionCommand;

        private void CreateSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // At design time the handler returns without setting CanExecute, so the command stays
            // disabled, which is the argument's default.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            // Creating is allowed only on a node that has a parent, has no children, and whose
            // list data allows adding sessions.
            e.CanExecute = _actNode.ListData.CanAddSession && _actNode.Parent != null && _actNode.Childs.Count == 0;
        }

        private void CreateSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sessionWindow = new SessionWindow();
            // The new session is tied to _actNode and starts with the package's current progress.
            var session = new UISession(new SessionData { PackageProgress = _actNode.Package.Progress }, _actNode)
                          {
                              // Packageprogress ist wichtig bei Sessionvorlagen
                              // ist aber problematisch, wenn Session abgebrochen wird!
                          };
            sessionWindow.Owner = MainWindow.GetInstance();
            sessionWindow.ShowCreate(session);

            // The add command runs only on a true dialog result. Otherwise the new UISession
            // object is simply dropped.
            if (sessionWindow.DialogResult == true)
            {
                _actNode.Refresh();

                try
                {
                    // If the add fails, the exception goes to App.HandleException and the refresh
                    // steps below still run.
                    UIApplication.ExecuteCommand(new SessionAddCommandUI(_actNode.Package, session));
                }
                catch (Exception exc)
                {
                    App.HandleException(exc);
                }

                // The DataContext stays cleared until something sets it again, as SetActNode does.
                DataContext = null;
                _actNode.Refresh(true);

                MainWindow.GetInstance().NodeSelected(_actNode);

                ClientModuleManager.Instance.HandleSessions();
            }

            sessionWindow.Owner = null; // sonst Exception beim Schließen im Debug beim 1. Zerstören

            e.Handled = true;
        }

        #endregion

        #region DeleteSessionCommand

        public static RoutedCommand deleteSessionCommand = new RoutedCommand();

        public static RoutedCommand DeleteSessionCommand => deleteSessionCommand;

        private void DeleteSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A Collection<object> passed as the parameter takes priority; grdSessions_Deleting
            // passes the grid's SelectedItems this way. Without one, SelectedItems is cast
            // directly.
            if (e.Parameter as Collection<object> is not { } items)
                items = (ObservableCollection<object>)grdSessions.SelectedItems;

            // An empty selection disables the command, just as a missing node does.
            if (_actNode == null || items == null || items.Count() == 0)
            {
                e.CanExecute = false;
                return;
            }

            // Only the first selected session's CannotEditReason decides, even when several
            // sessions are selected.
            e.CanExecute = string.IsNullOrEmpty(((UISession)items.First()).Session.CannotEditReason);
        }

        private void DeleteSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter as Collection<object> is not { } items)
                items = (ObservableCollection<object>)grdSessions.SelectedItems;

            if (items == null)
            {
                e.Handled = true;
                return;
            }

            // The confirmation and the deletes happen only if the first item is a UISession.
            // Otherwise the event is just marked handled.
            if (items.First() is UISession session)
            {
                if (MessageBox.Show(
                        XTClient.Common.Resources.Strings.Sessions + Environment.NewLine + CommonStrings.Strings.Phrase_DeleteObject,
                        CommonStrings.Strings.Header_ObjectDelete, MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    e.Handled = true;
                    // This flag is what lets grdSessions_Deleting cancel the grid's own delete
                    // after the user says No.
                    _deleteCancelled = true;
                    return;
                }

                try
                {
                    // The catch sits outside ForEach, so the first failing delete stops the loop
                    // and later items in the list are left undeleted.
                    items.ToList().ForEach(session => { if (session is UISession) UIApplication.ExecuteCommand(new SessionDeleteCommandUI(session as UISession)); }); // items werden weitergegeben da selected items sich ändern beim löschen
                }
                catch (Exception exc)
                {
                    App.HandleException(exc);
                }

                // The node refresh runs even after a failed delete, so the list reflects whatever
                // deletes succeeded.
                _actNode.Refresh();
                DataContext = null;
                MainWindow.GetInstance().NodeSelected(_actNode);

                ClientModuleManager.Instance.HandleSessions();
            }

            e.Handled = true;
        }

        #endregion

        #region EditSessionCommand

        public static RoutedCommand editSessionCommand = new RoutedCommand();

        public static RoutedCommand EditSessionCommand => editSessionCommand;

        private void EditSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            UISession session;
            // The edit command needs both a node and a single selected item, and is refused when
            // the session carries a CannotEditReason.
            if ((session = (UISession)grdSessions.SelectedItem) == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = string.IsNullOrEmpty(session.Session.CannotEditReason);
        }

        private void EditSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UISession session;

            if ((session = (UISession)grdSessions.SelectedItem) != null)
            {
                // The copy is taken before the window can change the session in place, and it is
                // what gets written back on cancel.
                var sessionOld = session.Session.Clone();
                var sessionWindow = new SessionWindow();
                sessionWindow.Owner = MainWindow.GetInstance();
                sessionWindow.ShowEdit(session);

                if (sessionWindow.DialogResult == true)
                {
                    _actNode.Refresh();

                    try
                    {
                        UIApplication.ExecuteCommand(new SessionEditCommandUI(session));
                    }
                    catch (Exception exc)
                    {
                        App.HandleException(exc);
                    }

                    // Here the node is reselected before Refresh(true), which is the reverse of
                    // the order used after a create.
                    MainWindow.GetInstance().NodeSelected(_actNode);
                    _actNode.Refresh(true);

                    ClientModuleManager.Instance.HandleSessions();
                }
                else
                {
                    // Restore old content if user aborted (any changes would cause isDirty on session; if isDirty the changes are stored)
                    session.Session = sessionOld;
                }

                sessionWindow.Owner = null; // sonst Exception beim Schließen im Debug beim 1. Zerstören
            }

            e.Handled = true;
        }

        private void OnCellDoubleClick(object sender, RadRoutedEventArgs e)
        {
            // A double click only ever edits. When editing is not allowed, nothing happens.
            if (EditSessionCommand.CanExecute(null, grdSessions)) EditSessionCommand.Execute(null, grdSessions);
        }

        private void grdSessions_RowActivated(object sender, RowEventArgs e)
        {
            // Row activation falls back to the read-only view. That call skips CanExecute, and
            // ShowSessionExecuted checks the selection itself.
            if (EditSessionCommand.CanExecute(null, grdSessions)) EditSessionCommand.Execute(null, grdSessions);
            else ShowSessionCommand.Execute(null, grdSessions);
        }

        #endregion

        #region ShowSessionCommand

        public static RoutedCommand showSessionCommand = new RoutedCommand();

        public static RoutedCommand ShowSessionCommand => showSessionCommand;

        /// <summary>
        /// Unlike edit, showing ignores CannotEditReason, so locked sessions can still be opened
        /// read-only.
        /// </summary>
        private void ShowSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_actNode == null)
            {
                e.CanExecute = false;
                return;
            }

            UISession session;
            if ((session = (UISession)grdSessions.SelectedItem) == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private void ShowSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UISession session;

            if ((session = (UISession)grdSessions.SelectedItem) != null)
            {
                var sessionWindow = new SessionWindow { Owner = MainWindow.GetInstance() };
                sessionWindow.ShowReadOnly(session);
                sessionWindow.Owner = null; // sonst Exception beim Schließen im Debug beim 1. Zerstören
            }

            e.Handled = true;
        }

        #endregion

        #region ExcelExportCommand

        public static RoutedCommand commandExcelExport = new RoutedCommand();

        private void commandExcelExportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export is always enabled, even with no node set; an empty grid still produces a file
            // with headers.
            e.CanExecute = true;
        }

        private void commandExcelExportExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var saveFile = new Microsoft.Win32.SaveFileDialog();
            // ExcelML is Excel's XML spreadsheet format, which is why the extension and filter use
            // .xml.
            saveFile.DefaultExt = ".xml";
            saveFile.Filter = "Excel Files (.xml)|*.xml";

            // evtl. in Einstellungen zuvor Dokumentenpfad ändern
            saveFile.InitialDirectory = AppSettings.Instance.ExportPath;

            if (saveFile.ShowDialog(MainWindow.GetInstance()) == true)
            {
                // FileMode.Create overwrites an existing file. The using block closes the stream
                // before Process.Start opens the finished file.
                using (var file = new FileStream(saveFile.FileName, FileMode.Create))
                {
                    grdSessions.Export(file, new GridViewExportOptions { Format = ExportFormat.ExcelML, ShowColumnHeaders = true });
                }

                Process.Start(saveFile.FileName);
            }
        }

        #endregion

        /// <summary>
        /// A public entry point that still respects CreateSessionCanExecute, so callers outside the
        /// grid get the same leaf-node and parent checks.
        /// </summary>
        public void CreateSession()
        {
            if (createSessionCommand.CanExecute(null, grdSessions))
                createSessionCommand.Execute(null, grdSessions);
        }

        /// <summary>
        /// Right-clicking a row makes it selected and current, so the context menu's commands act
        /// on the clicked row rather than an earlier selection.
        /// </summary>
        private void ctxSessions_Opened(object sender, RoutedEventArgs e)
        {
            var ctxMenu = (RadContextMenu)sender;
            var rowSelected = ctxMenu.GetClickedElement<GridViewRow>();

            if (rowSelected != null)
            {
                rowSelected.IsSelected = rowSelected.IsCurrent = true;
                var cellSelected = ctxMenu.GetClickedElement<GridViewCell>();

                if (cellSelected != null) cellSelected.IsCurrent = true;
            }
        }

        /// <summary>
        /// This handles the grid's built-in delete, for example the Delete key, by sending it
        /// through the same command and confirmation dialog.
        /// </summary>
        private void grdSessions_Deleting(object sender, GridViewDeletingEventArgs e)
        {
            if (!deleteSessionCommand.CanExecute(grdSessions.SelectedItems, grdSessions))
            {
                // When the command is disabled, the grid's delete is cancelled so no row is
                // removed from the view.
                e.Cancel = true;
                return;
            }

            _deleteCancelled = false;

            deleteSessionCommand.Execute(grdSessions.SelectedItems, grdSessions);
            e.Cancel = _deleteCancelled;
            // Handled is set so the grid does not run its own removal on top of the command.
            e.Handled = true;
        }

        private void grdSessions_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Listeners get the first selected session, or null when nothing is selected.
            var session = grdSessions.SelectedItems.FirstOrDefault() as UISession;
            SessionChanged?.Invoke(session);

            var sessions = grdSessions.SelectedItems.OfType<UISession>().ToList();
            // With no selection, the total covers all of the node's sessions. For example, with
            // nothing selected and sessions of 1.5 and 2 hours, 3.5 is passed to DurationToStr.
            // With no node or no sessions the text becomes empty.
            if (!sessions.Any()) sessions = _actNode?.Sessions?.ToList() ?? Enumerable.Empty<UISession>().ToList();

            if (sessions.Any())
                HoursSumText = InterfaceTools.DurationToStr(sessions.Sum(s => s.Session.Hours), false);
            else
                HoursSumText = string.Empty;

            // An empty property name tells WPF that every static property may have changed.
            NotifyStaticPropertyChanged(string.Empty);
        }

        #region Icon Files

        internal void AddModuleIcon(ClientCommandHandler command, object parameter)
        {
            // Module icons go onto this control's session toolbar.
            UITools.AddModuleIconToToolBar(command, parameter, toolbarSessions);
        }

        #endregion Icon Files

        public void DefineColumns()
        {
            try
            {
                // The column IDs used here match those in SessionListDataProvider._nameIndexDict.
                // Start, End and Pause are also hidden whenever booking without time is switched
                // on.
                var accessSchema = VMTools.Default.Columns.SessionColumns;

                grdSessions.Columns["colDate"].IsVisible = accessSchema.GetColumnByID(1).Enabled;
                grdSessions.Columns["colStart"].IsVisible = accessSchema.GetColumnByID(2).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime;
                grdSessions.Columns["colEnd"].IsVisible = accessSchema.GetColumnByID(3).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime;
                grdSessions.Columns["colHours"].IsVisible = accessSchema.GetColumnByID(4).Enabled;
                grdSessions.Columns["colPause"].IsVisible = accessSchema.GetColumnByID(5).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime;
                grdSessions.Columns["colEditor"].IsVisible = accessSchema.GetColumnByID(6).Enabled;
                grdSessions.Columns["colDescription"].IsVisible = accessSchema.GetColumnByID(7).Enabled;
                grdSessions.Columns["colWageIntern"].IsVisible = accessSchema.GetColumnByID(13).Enabled;
                grdSessions.Columns["colWageExtern"].IsVisible = accessSchema.GetColumnByID(14).Enabled;
            }
            catch (NullReferenceException)
            {
                // Any NullReferenceException while setting columns deletes the stored persistence
                // streams and shuts the application down.
                PersistenceHelper.Instance.DeletePersistenceStreams(true);
                Application.Current.Shutdown();
            }
        }

        public void LoadPersist()
        {
            // Restores the grid layout from the stream stored under "SessionListGrid", the same
            // key SavePersist writes to.
            _persistManager.Load(grdSessions, PersistenceHelper.Instance.GetStream("SessionListGrid"));
        }

        public void SavePersist()
        {
            PersistenceHelper.Instance.SaveStream("SessionListGrid", _persistManager.Save(grdSessions));
        }
    }

    /// <summary>
    /// Limits the virtual grid to the enabled session columns and gives their headers by position,
    /// using the same column IDs as DefineColumns.
    /// </summary>
    public class SessionListDataProvider : DataProvider
    { 
        /// <summary>
        /// Rebuilt on every read of ItemProperties. It maps each exposed column position to its
        /// caption, and OnHeaderValueNeeded reads it.
        /// </summary>
        private Dictionary<int, string> _positionHeaderDict;

        /// <summary>
        /// Properties missing from this map are never exposed, whatever the column settings say.
        /// </summary>
        private readonly Dictionary<string, int> _nameIndexDict = new Dictionary<string, int> { { nameof(UISession.Date), 1 }, { nameof(UISession.Start), 2 }, { nameof(UISession.End), 3 }, { nameof(UISession.Hours), 4 }, { nameof(UISession.Pause), 5 }, { nameof(UISession.Editor), 6 }, { nameof(UISession.Description), 7 }, { nameof(UISession.WageIntern), 13 }, { nameof(UISession.WageExtern), 14 } };
        private readonly Dictionary<string, string> _nameHeaderDict = new Dictionary<string, string> { { nameof(UISession.Date), CommonStrings.Strings.Caption_Date }, { nameof(UISession.Start), CommonStrings.Strings.Caption_Start }, { nameof(UISession.End), CommonStrings.Strings.Caption_End }, { nameof(UISession.Hours), CommonStrings.Strings.Caption_Hours }, { nameof(UISession.Pause), CommonStrings.Strings.Caption_Pause }, { nameof(UISession.Editor), CommonStrings.Strings.Caption_Editor }, { nameof(UISession.Description), CommonStrings.Strings.Caption_Description }, { nameof(UISession.WageIntern), CommonStrings.Strings.Caption_WageIntern }, { nameof(UISession.WageExtern), CommonStrings.Strings.Caption_WageExtern } };

        public SessionListDataProvider(IEnumerable source) : base(source)
        {
        }

        public override IList<ItemPropertyInfo> ItemProperties
        {
            get
            {
                var list = new List<ItemPropertyInfo>();
                _positionHeaderDict = new Dictionary<int, string>();

                // Position comes from the order of the base properties. For example, if the base
                // lists Date, Start and End and Start's column is disabled, Date gets index 0 and
                // End index 1, so header 1 shows End's caption.
                foreach (var itemProperty in base.ItemProperties)
                    if (_nameIndexDict.ContainsKey(itemProperty.Name) &&
                        VMTools.Default.Columns.SessionColumns.GetColumnByID(_nameIndexDict[itemProperty.Name]).Enabled)
                    {
                        list.Add(itemProperty);
                        _positionHeaderDict.Add(list.Count - 1, _nameHeaderDict[itemProperty.Name]);
                    }

                return list;
            }
        }

        protected override void OnHeaderValueNeeded(HeaderValueEventArgs e)
        {
            // Only horizontal headers are set, and only after ItemProperties has been read. Before
            // that the dictionary is null and the header stays unset.
            if (e.HeaderOrientation == VirtualGridOrientation.Horizontal && _positionHeaderDict != null)
                e.Value = _positionHeaderDict[e.Index];
        }
    }
}
