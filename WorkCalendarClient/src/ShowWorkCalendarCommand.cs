/*
 * Menu command bound to Alt+2 that opens the work calendar window. It takes its ID, title and
 * window from the IModuleUI given to its constructor. When executed, it shows that window and
 * activates it shortly afterwards from a background task.
 */
using DalteRen.Modules;
using System.Windows;
using WorkCalendarClient.Controls;
using XTClient.Common;

namespace WorkCalendarClient
{
    public class ShowWorkCalendarCommand : IModuleCommand
    {
        /// <summary>
        /// UI wrapper that supplies this command's ID, title and window; it is set once in the
        /// constructor.
        /// </summary>
        protected IModuleUI _ui;

       
        public ShowWorkCalendarCommand(IModuleUI ui_P)
        {
            _ui = ui_P;
        }

               
        public string GetCommandID()
        {
            return _ui.GetUIID();
        }

        public string GetCommandTitle(object reference)
        {
            return _ui.GetUIHeader(reference);
        }

        public string GetInputGesture()
        {
            return "Alt+2";
        }


        public string GetInputGestureText()
        {
            return "Alt+2";
        }


        public CommandType GetType()
        {
            return CommandType.Menu;
        }


        public bool CanExecute(object reference)
        {
            // Executable only when the UI returns a WPF Window; with WorkCalendarMainUIModule,
            // this call also creates and caches the window on first use.
            return _ui.GetUIControl(reference, UIMode.ReadOnly) is Window;
        }

               
        public void Execute(object reference, out bool requireRefresh)
        {
            // Because the UI caches its window, this is the same instance that CanExecute checked.
            WorkCalendarMain moduleWindow = _ui.GetUIControl(reference, UIMode.ReadOnly) as WorkCalendarMain;
            moduleWindow.Init();
            moduleWindow.Show();
            moduleWindow.EnsureVisible();

            // Activation is queued to run 300 ms after Show on a pool thread, so Execute returns
            // without waiting; Invoke then runs Activate on the window's dispatcher thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(300);
                
                // The activation needs to be done on the main thread.
                moduleWindow.Dispatcher.Invoke(() =>
                {
                    moduleWindow.Activate();
                }); 
            });

            
            requireRefresh = false;
        }

               
        public object GetIcon()
        {
            return null;
        }

               
        public IconType GetIconType()
        {
            return IconType.BitmapImage;
        }
    }
}
