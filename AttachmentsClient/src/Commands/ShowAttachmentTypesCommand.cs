/*
 * Turns a wrapped IModuleUI into a command-bar command. Its ID and title come from the UI object,
 * and it is enabled only when the UI's content-view control is a Window. Running it starts, shows
 * and raises that window.
 */
using AttachmentStrings;
using AttachmentsClient.Controls;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using XTClient.Common;
using DalteRen.Modules;
using XTViewModel;

namespace AttachmentsClient.Commands
{
    public class ShowAttachmentTypesCommand : IModuleCommand
    {
        protected IModuleUI _ui;

        public ShowAttachmentTypesCommand(IModuleUI ui_P)
        {
            _ui = ui_P;
        }

        #region IModuleCommand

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
            return string.Empty;
        }

        public string GetInputGestureText()
        {
            return string.Empty;
        }

        public CommandType GetType()
        {
            return CommandType.CommandBar;
        }

        public Boolean CanExecute(object reference)
        {
            // Execute fetches the same ContentView control and casts it to FileTypesWindow, so it
            // relies on this check having returned true.
            return _ui.GetUIControl(reference, UIMode.ContentView) is Window;
        }

        public void Execute(object reference, out Boolean requireRefresh)
        {
            FileTypesWindow moduleWindow = _ui.GetUIControl(reference, UIMode.ContentView) as FileTypesWindow;

            moduleWindow.Init();
            moduleWindow.Show();
            WindowExtensions.EnsureVisible(moduleWindow);

            //Mak sure to bring this admin window to top of front, because user may feel
            //confused if the open window is not on top..
            Task.Run(() =>
            {
                // The wait runs on a pool thread, so Execute returns at once. After 300 ms,
                // Activate is sent back through the window's Dispatcher, because WPF windows may
                // only be touched on their own thread.
                Thread.Sleep(300);
                moduleWindow.Dispatcher.Invoke(() =>
                {
                    return moduleWindow.Activate();
                });
            });

            requireRefresh = false;
        }

        public Object GetIcon()
        {
            return null;
        }

        public IconType GetIconType()
        {
            return IconType.none;
        }

        #endregion IModuleCommand
    }
}
