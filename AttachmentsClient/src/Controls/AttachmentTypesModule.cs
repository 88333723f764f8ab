using AttachmentsClient.Controls;
using System;
using System.Windows.Threading;
using DalteRen.Modules;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// AttachmentTypes submodule.
    /// </summary>
    public class AttachmentTypesModule : IModuleUI
    {
        #region public functions (Interface)

        /// <summary>
        /// A single window is kept and returned on every request until DeInit clears it.
        /// </summary>
        private FileTypesWindow _window;

        /// <summary>
        /// This function is called when UI control is requested.
        /// Mode parameter determines for which purposes it is requested.
        /// This function always called from GUI thread.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleUI.GetUIControl"/>
        /// <param name="reference">Objects that is currently selected in Staffing tree.</param>
        /// <param name="mode">UIMode.ContentView when this module is placed in the staffing tree.</param>
        /// <returns>Window for managing file types.</returns>
        public object GetUIControl(object reference, UIMode mode)
        {
            if (_window == null)
            {
                _window = new FileTypesWindow();
            }

            return _window;
        }

        /// <summary>
        /// Returns header of the module.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleUI.GetUIHeader"/>
        /// <param name="reference">Object that is currently selected in Staffing tree.</param>
        public string GetUIHeader(object reference)
        {
            return AttachmentStrings.Strings.Header_FileTypes;
        }

        /// <summary>
        /// Returns unique id of the module.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleUI.GetUIID"/>
        /// <returns>Module ID.</returns>
        public string GetUIID()
        {
            return "AttachmentsTypeModule";
        }

        /// <summary>
        /// Saves changes.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleUI.SaveChanges"/>
        public void SaveChanges(object reference)
        {
        }

        /// <summary>
        /// Returns a type of UI control.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleUI.GetType"/>
        /// <returns>UIType.Admin</returns>
        UIType IModuleUI.GetType()
        {
            return UIType.Admin;
        }
        #endregion

        #region Internal functions

        /// <summary>
        /// All window work runs through the window's Dispatcher, because DeInit may be called from
        /// a thread that does not own the window. Any exception is swallowed, so a failed teardown
        /// still lets the caller continue.
        /// </summary>
        internal void DeInit()
        {
            try
            {
                if (_window != null)
                {
                    _window.Dispatcher.Invoke(() => {
                        // The window is hidden only when it is visible, with ShowActivated turned
                        // off so that hiding does not bring it to the front.
                        if (_window.Visibility == System.Windows.Visibility.Visible)
                        {
                            _window.ShowActivated = false;
                            _window.Hide();
                        }
                        _window.CloseWindow();
                        _window.CommandBindings.Clear();
                        // The field is cleared so that the next GetUIControl call creates a fresh
                        // window.
                        _window = null;
                    });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Unlike DeInit, this keeps the window instance and calls it directly, so it has to be
        /// called on the thread that owns the window.
        /// </summary>
        public void HandleLogout()
        {
            if (_window != null)
            {
                _window.CloseWindow();
            }
        }
        #endregion

    }
}
