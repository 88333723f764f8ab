using System.Windows;
using XtUi.Common;

namespace XTClient.Common
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Restores a minimized window and moves it onto the screen.
        /// </summary>
        public static void EnsureVisible(this Window window)
        {
            if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
            UITools.EnsureWindowVisible(window);
        }

        public static void EnsureWindowVisible(this Window window)
        {
            UITools.EnsureWindowVisible(window);
        }
    }
}
