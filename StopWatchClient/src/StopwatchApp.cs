/*
 * Keeps the list of floating stopwatch panes, at most one per package, and stores it. StartWatch
 * checks that the package is free, stops each pane that has left the Preliminary state, opens a
 * new pane for the node and saves. Saving writes each pane's view model one after another with
 * BinaryFormatter under the module's setting key. RestorePersisted reads them back in that order
 * and reopens each one whose node still loads. ClosePane saves the shorter list, while DeInit only
 * removes the panes from the UI and clears the list.
 */
using StopWatchClient.Controls;
using StopWatchClient.ViewModel;
using StopwatchStrings;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using XTClient.Common;
using XTDesktop;
using XTViewModel;

namespace StopWatchClient
{
    public class StopwatchApp
    {
        protected static StopwatchApp _instance = new StopwatchApp();
        public static StopwatchApp Instance
        {
            get
            {
                return _instance;
            }
        }
        
        /// <summary>
        /// Each pane's Tag holds its vmStopwatch, which CanStart, PersistPanes and StopRunningPanes
        /// cast back.
        /// </summary>
        protected List<Telerik.Windows.Controls.RadPane> _openPanes = new List<Telerik.Windows.Controls.RadPane>();

        public bool CanStart(UINode node)
        {
            // A package counts as busy when any open pane's node has the same Package.AutoID. For
            // example, with a pane open for a node of package 7, no other node of package 7 can
            // start.
            var resource = _openPanes.Any(pane => (pane.Tag as vmStopwatch).GetNode().Package.AutoID == node.Package.AutoID);
            if (resource) return false;

            return true;
        }

        internal void PersistPanes()
        {
            var outstream = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            foreach (var pane in _openPanes)
            {
                var vmWatch = pane.Tag as vmStopwatch;
               formatter.Serialize(outstream, vmWatch);
            }
            XtUi.Common.Persistence.PersistenceHelper.Instance.SaveStream(StopwatchClientModule.StopWatchTabsSettingKey, outstream);
        }

        protected void StopRunningPanes()
        {
            foreach (var pane in _openPanes)
            {
                var vmWatch = pane.Tag as vmStopwatch;
                if (vmWatch.State != StopwatchState.Preliminary)
                    vmWatch.DoStop();
            }
            PersistPanes();
        }

        public void RestorePersisted()
        {
            var restoredStream = XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream(StopwatchClientModule.StopWatchTabsSettingKey);

            IFormatter formatter = new BinaryFormatter();
            // The objects were written back to back, so deserializing repeats until the stream is
            // used up. An empty stream opens nothing.
            while (restoredStream.Position < restoredStream.Length)
            {
                vmStopwatch watch = (vmStopwatch)formatter.Deserialize(restoredStream);
                if (watch.LoadNode())
                    StartWatchIntern(watch);
            }
        }

        public void StartWatch(UINode node)
        {
            if (!CanStart(node)) return;

            var vmWatch = new vmStopwatch(node);

            // Every watch past Preliminary is stopped before the new pane opens. This step also
            // saves the list without the new pane.
            StopRunningPanes();
            StartWatchIntern(vmWatch);

            // Saved again so that the new pane is part of the stored list.
            PersistPanes();
        }

        protected void StartWatchIntern(vmStopwatch viewModel)
        {
            var watch = new SessionStopwatch();
            var pane = new Telerik.Windows.Controls.RadPane
            {
                Content = watch,
                Title = Strings.Header_Stopwatch,
                Tag = viewModel
            };

            // The user cannot close the pane from the docking UI. Removal goes through ClosePane
            // or DeInit.
            pane.CanUserClose = false;

            XTDesktop.Windows.MainWindow.GetInstance().AddFloatingDockable(pane, 400, 400);

            watch.Init(viewModel);
            watch.ContainingPane = pane;

            _openPanes.Add(pane);
        }

        public void ClosePane(Telerik.Windows.Controls.RadPane pane)
        {
            pane.IsHidden = true;
            
            pane.RemoveFromParent();
            _openPanes.Remove(pane);
            PersistPanes();
        }

        public void Init()
        {
        }

        public void DeInit()
        {
            foreach (var pane in _openPanes)
            {
                // Each pane is hidden and detached on its own dispatcher, and Invoke blocks until
                // that is done.
                pane.Dispatcher.Invoke(() =>
                {
                    pane.IsHidden = true;
                    pane.RemoveFromParent();
                });
            }
            _openPanes.Clear();
        }

        internal string DenyClose()
        {
            // Returns a message while any stopwatch pane is open and an empty string otherwise.
            if (_openPanes.Any())
            {
                return Strings.Phrase_RecordingsStillOpen;
            }
            return string.Empty;
        }
    }
}
