/*
 * Offers starting a stopwatch as a command on a tree node. The command is enabled only for leaf
 * nodes with a parent whose list can take a session and has free credit hours, and whose package
 * has no open stopwatch; executing it passes the node to StopwatchApp.
 */
using System;
using DalteRen.Modules;
using XTViewModel;

namespace StopWatchClient
{
    public class StartWatchCommand : IModuleCommand
    {
        public string GetCommandID()
        {
            return "StopWatchStart";
        }

        public string GetCommandTitle(object reference)
        {
            return StopwatchStrings.Strings.Caption_StartRecording;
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
           return CommandType.Form;
        }

        public bool CanExecute(object reference)
        {
            var node = reference as UINode;
            if (node == null) return false;
            // Same conditions as the drop check in StopwatchDragDropBehavior; a reference that is
            // not a UINode is rejected above.
            return node.ListData.CanAddSession && node.ListData.FreeCreditHours>0 && node.Parent != null && node.Childs.Count == 0 && StopwatchApp.Instance.CanStart(node);
        }

        public void Execute(object reference, out bool requireRefresh)
        {
            var node = (reference as UINode);
            StopwatchApp.Instance.StartWatch(node);
            // The new pane is added directly by StopwatchApp, so the caller is told no refresh is
            // needed.
            requireRefresh = false;
        }

        public  object GetIcon()
        {
            var icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/StopWatchClient.xtmodule;component/Icon/clock_16.png")) };
            return icon;
        }

        public IconType GetIconType()
        {
            return IconType.Uri;
        }
    }
}
