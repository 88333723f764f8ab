/*
 * Plugs the stopwatch into the host module system. When the licence switch allows it, Init
 * registers the start command and initialises StopwatchApp. The other lifecycle calls forward to
 * the StopwatchApp singleton: restoring saved panes when the main window loads, reporting open
 * panes to block closing, and removing panes on DeInit.
 */
using StopwatchStrings;
using System.Collections.Generic;
using XTDesktop;
using DalteRen.Modules;
using XTViewModel;

namespace StopWatchClient
{
    public class StopwatchClientModule : IClientModule
    {
        protected List<IModuleCommand> _commands = new List<IModuleCommand>();
        /// <summary>
        /// Key under which StopwatchApp saves and restores the serialized pane view models.
        /// </summary>
        internal const string StopWatchTabsSettingKey = "ModuleStopWatchPanes";

        public IEnumerable<IModuleCommand> GetCommands()
        {
            return _commands;
        }

        public IEnumerable<IModuleUI> GetUIs()
        {
            return null;
        }

        public void SetSessionData(object sessionData)
        {
        }

        public string GetModuleID()
        {
            return "Stopwatch";
        }

        public string GetModuleTitle()
        {
            return "Stopwatch";
        }

        public void Init()
        {
            // Without this switch no command is added, so GetCommands returns an empty list.
            if (VMTools.Licence.Switches.EnableStopWatch)
            {
                _commands.Add(new StartWatchCommand());
                StopwatchApp.Instance.Init();
            }
        }

        public void DeInit()
        {
             StopwatchApp.Instance.DeInit();
        }

        public void MainWindowLoaded()
        {
            StopwatchApp.Instance.RestorePersisted();
        }

        public string DenyClose()
        {
            return StopwatchApp.Instance.DenyClose();
        }

        public void HandleLogout()
        {
           
        }

        public void HandleSessions()
        {
           
        }

        public void LoadPersist()
        {
        }

        public void SavePersist()
        {
        }
    }
}
