/*
 * Registers the work calendar client module. Init adds one calendar UI and two commands only when
 * the licence switch EnableWorkCalendar is set; otherwise both lists stay empty. The lifecycle
 * hooks DeInit, HandleLogout and HandleSessions forward to each WorkCalendarMainUIModule in the UI
 * list. The nested UI class creates one WorkCalendarMain window lazily and reuses it until DeInit
 * drops it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

using DalteRen.Modules;
using XTViewModel;
using DalteRen.DataContracts;
using WorkCalendarViewModel;
using WorkCalendarClient.Controls;
using WorkCalendarClient.Workplan;

namespace WorkCalendarClient
{
    public class WorkCalendarClientModule : IClientModule
    {
        /// <summary>
        /// Filled only by Init; GetUIs and GetCommands return these lists themselves, not copies.
        /// </summary>
        protected List<IModuleUI> _uiList = new List<IModuleUI>();
        protected List<IModuleCommand> _commandList = new List<IModuleCommand>();
               
        public IEnumerable<IModuleCommand> GetCommands()
        {
            return _commandList;
        }

               
        public IEnumerable<IModuleUI> GetUIs()
        {
            return _uiList;
        }

        public void SetSessionData(object sessionData)
        {
            // Session data is passed to the shared WorkCalCurrentServer instance rather than
            // stored on the module.
            WorkCalCurrentServer.Instance().SetSessionData(sessionData);
        }

        public string GetModuleID()
        {
            return "WorkCalendar";
        }


        public string GetModuleTitle()
        {
            return "WorkCalendar";
        }

               
        public void Init()
        {
            // Nothing clears the lists, so a second Init call would add duplicate UI and command
            // entries.
            if(XTViewModel.VMTools.Licence.Switches.EnableWorkCalendar)
            {
                WorkCalendarMainUIModule ui = new WorkCalendarMainUIModule();

                _uiList.Add(ui);
                // The command receives this same UI instance, so it opens the window that this UI
                // caches.
                _commandList.Add(new ShowWorkCalendarCommand(ui));
                _commandList.Add(new WorkPlanCommand());
            }

         
        }

               
        public void DeInit()
        {
            // Only WorkCalendarMainUIModule entries are handled; any other IModuleUI type in the
            // list is skipped.
            foreach (IModuleUI ui in _uiList)
                if (ui is WorkCalendarMainUIModule)
                    (ui as WorkCalendarMainUIModule).DeInit();
        }

               
        public void MainWindowLoaded()
        {
        }

               
        public string DenyClose()
        {
            return String.Empty;
        }

        public void HandleLogout()
        {
            foreach (IModuleUI ui in _uiList)
                if (ui is WorkCalendarMainUIModule)
                    (ui as WorkCalendarMainUIModule).HandleLogout();
        }

        public void HandleSessions()
        {
            foreach (IModuleUI ui in _uiList)
                if (ui is WorkCalendarMainUIModule)
                    (ui as WorkCalendarMainUIModule).HandleSessions();
        }

        public void LoadPersist()
        {
        }

        public void SavePersist()
        {
        }


        /// <summary>
        /// Holds the single WorkCalendarMain window that serves as the module's main UI.
        /// </summary>
        public class WorkCalendarMainUIModule : IModuleUI
        {
            private WorkCalendarMain _mainWindow;

            public WorkCalendarMainUIModule()
            {
            }

            public string GetUIID()
            {
                return "WorkCalendar";
            }

                       
            public string GetUIHeader(object reference)
            {
                return WorkCalendarStrings.Strings.Header_Workcalendar;
            }

                       
            public UIType GetType()
            {
                return UIType.Main;
            }

                       
            /// <summary>
            /// Reference and mode are ignored: the first call creates the window, and every later
            /// call returns that same window until DeInit sets it back to null.
            /// </summary>
            public object GetUIControl(object reference, UIMode mode)
            {
                if (_mainWindow == null)
                    _mainWindow = new WorkCalendarMain();

                return _mainWindow;
            }

            public void SaveChanges(object reference)
            {
            }


            internal void DeInit()
            {
                try
                {
                    if (_mainWindow != null)
                    {
                        // The teardown runs through the window's dispatcher, so it executes on the
                        // thread that owns the window even when DeInit is called from another
                        // thread.
                        _mainWindow.Dispatcher.Invoke(() =>
                        {
                            if (_mainWindow.Visibility == Visibility.Visible)
                            {
                                // ShowActivated is cleared before a visible window is hidden; the
                                // window is then closed, its command bindings are cleared, and the
                                // reference is dropped so the next GetUIControl builds a new
                                // window.
                                _mainWindow.ShowActivated = false;
                                _mainWindow.Hide();
                            }

                            _mainWindow.CloseWindow();
                            _mainWindow.CommandBindings.Clear();
                            _mainWindow = null;
                        });
                    }
                }
                catch (Exception e) { 
                }
            }

            public void HandleLogout()
            {
                // Logout only closes the window and keeps the reference, so GetUIControl still
                // returns that window afterwards.
                if(_mainWindow != null)
                    _mainWindow.CloseWindow();
            }

            public void HandleSessions()
            {
                // Does nothing until a first GetUIControl call has created the window.
                if (_mainWindow != null)
                    _mainWindow.RefreshCalendar();
            }


        }
    }
}
