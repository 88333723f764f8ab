/*
 * Drives one stopwatch pane. A one-second timer repaints the node path, the elapsed time and the
 * button states from the vmStopwatch passed to Init, so Init must run before the timer or any
 * button reaches RefreshView. Starting, pausing and changing the node each update the view model,
 * then persist the panes through StopwatchApp, then repaint. Booking pauses the watch and opens
 * the session dialog with a session built from it. Only when the dialog is confirmed and the add
 * command succeeds is the node refreshed and selected and the pane closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using StopWatchClient.DragDrop;
using StopWatchClient.ViewModel;
using Telerik.Windows.Controls;
using XTDesktop;
using XTDesktop.Windows;
using XTViewModel;
using XTViewModel.VMCommand;
using XtUi.Common;

namespace StopWatchClient.Controls
{
    /// <summary>
    /// The content of a stopwatch pane: the node, the running time, start/pause, booking the time as a session
    /// (through the session dialog) and closing. A node dropped from the tree replaces the watch's node.
    /// </summary>
    public partial class SessionStopwatch : UserControl
    {
        private vmStopwatch _viewModel;
        /// <summary>
        /// Ticks every second so the elapsed text moves on while the watch runs; Close stops it.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public SessionStopwatch()
        {
            InitializeComponent();
            // The tick calls RefreshView, which reads _viewModel; the timer only starts in Init,
            // after _viewModel is set.
            _timer.Tick += (s, e) => RefreshView();
        }

        /// <summary>
        /// Set by whoever hosts the control; Close passes it to StopwatchApp.ClosePane.
        /// </summary>
        public RadPane ContainingPane { get; set; }

        public void Init(vmStopwatch viewModel)
        {
            _viewModel = viewModel;
            _timer.Start();
            RefreshView();
        }

        public void ChangeNode(UINode node)
        {
            _viewModel.ChangeNode(node);
            // Persisting after the change stores the pane with the new node's ID.
            StopwatchApp.Instance.PersistPanes();
            RefreshView();
        }

        private void RefreshView()
        {
            txtNode.Text = _viewModel.GetNode()?.PathText;
            // 1 h 5 min 9 s shows as 01:05:09; hh is only the hours component, so whole days are
            // not shown.
            txtElapsed.Text = _viewModel.Elapsed.ToString(@"hh\:mm\:ss");
            // Start is enabled unless the watch is running, and pause only while it runs. Booking
            // is enabled once the watch has left Preliminary, that is after its first start.
            btnStart.IsEnabled = _viewModel.State != StopwatchState.Running;
            btnStop.IsEnabled = _viewModel.State == StopwatchState.Running;
            btnBook.IsEnabled = _viewModel.State != StopwatchState.Preliminary;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set here, once the pane's visual tree exists, so the behaviour finds this control above the panel.
            pnlWatch.SetValue(StopwatchDragDropBehavior.IsEnabledProperty, true);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            pnlWatch.SetValue(StopwatchDragDropBehavior.IsEnabledProperty, false);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DoStart();
            StopwatchApp.Instance.PersistPanes();
            RefreshView();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DoStop();
            StopwatchApp.Instance.PersistPanes();
            RefreshView();
        }

        private void btnBook_Click(object sender, RoutedEventArgs e)
        {
            // Pausing first fixes the recorded time, so the session's hours match the time shown.
            _viewModel.DoStop();
            StopwatchApp.Instance.PersistPanes();
            RefreshView();
            var session = _viewModel.CreateSession();
            var window = new SessionWindow { Owner = MainWindow.GetInstance() };
            window.ShowStopwatch(session);
            // On cancel the watch stays paused and the pane stays open.
            if (window.DialogResult != true) return;
            try
            {
                UIApplication.ExecuteCommand(new SessionAddCommandUI(session.XTNode.Package, session));
            }
            catch (Exception ex)
            {
                // A failed add is reported, and the pane stays open with the watch paused.
                App.HandleException(ex);
                return;
            }
            // After a successful add, the node is reloaded and selected in the main window before
            // the pane closes.
            session.XTNode.Refresh(true);
            MainWindow.GetInstance().NodeSelected(session.XTNode);
            ClientModuleManager.Instance.HandleSessions();
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            // Without this the timer would keep calling RefreshView after the pane is gone.
            _timer.Stop();
            StopwatchApp.Instance.ClosePane(ContainingPane);
        }
    }
}
