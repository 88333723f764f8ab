/*
 * Defines the two deduct commands that the accounting module offers the host: one for a single
 * node and one for a collection of nodes. Each is enabled only when the reference has the right
 * type and global accountancy access is granted. It then hands the reference to the shared
 * AccountingWindow instance without asking the host for a refresh. The two differ only in the
 * reference type they accept, their command ID and the CommandType they report.
 */
using AccountingInterface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DalteRen.Modules;
using XTViewModel;

namespace AccountingUI
{
    public class DeductNodeCommand : IModuleCommand
    {
        #region Methodes

        public bool CanExecute(object reference)
        {
            // The type check comes first, so a wrong reference is rejected before the access flag
            // is read.
            if (!(reference is UINode))
                return false;
            if (! VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess)
                return false;
            return true;
        }

        public void Execute(object reference, out bool requireRefresh)
        {
            // Execute does not repeat the type check; it expects a reference that CanExecute
            // accepted, and any other value reaches Show as null.
            var prj = reference as UINode;
            requireRefresh = false;
            AccountingWindow.Instance.Show(prj);
        }

        public string GetCommandID()
        {
            return "NodeDeduct";
        }

        public string GetCommandTitle(object reference)
        {
            return AccountingInterface.Strings.Strings.Header_Deduct;
        }

        public object GetIcon()
        {
            // A new Image is built on each call because a WPF element can have only one parent, so
            // each caller gets an icon it can place separately.
            return new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/AccountingUI.xtmodule;component/Icons/buy_16.png"))
            };
        }

        public IconType GetIconType()
        {
            return IconType.Image;
        }

        public string GetInputGesture()
        {
            return string.Empty;
        }

        public string GetInputGestureText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Implemented explicitly because a public GetType would hide object.GetType().
        /// </summary>
        CommandType IModuleCommand.GetType()
        {
            return CommandType.Local_SingleNode;
        }
        #endregion Methodes
    }

    public class DeductMultiNodeCommand : IModuleCommand
    {
        #region Methodes

        public bool CanExecute(object reference)
        {
            // Any type implementing IEnumerable<UINode>, such as a List<UINode>, passes, and an
            // empty collection is accepted too.
            if (!(reference is System.Collections.Generic.IEnumerable<UINode>))
                return false;
            if (!VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess)
                return false;
            return true;
        }

        public void Execute(object reference, out bool requireRefresh)
        {
            var prj = reference as System.Collections.Generic.IEnumerable<UINode>;
            requireRefresh = false;
            AccountingWindow.Instance.Show(prj);
        }

        public string GetCommandID()
        {
            return "NodesDeduct";
        }

        public string GetCommandTitle(object reference)
        {
            return AccountingInterface.Strings.Strings.Header_Deduct;
        }

        public object GetIcon()
        {
            return new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/AccountingUI.xtmodule;component/Icons/buy_16.png"))
            };
        }

        public IconType GetIconType()
        {
            return IconType.Image;
        }

        public string GetInputGesture()
        {
            return string.Empty;
        }

        public string GetInputGestureText()
        {
            return string.Empty;
        }

        CommandType IModuleCommand.GetType()
        {
            return CommandType.Local_MultipleNodes;
        }
        #endregion Methodes
    }
}
