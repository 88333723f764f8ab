using AttachmentsClient.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DalteRen.Modules;

namespace AttachmentsClient.Commands
{
    public class SessionAttachmentsCommand : IModuleCommand
    {
        /// <summary>
        /// This function is called when module command is about to executed.
        /// If command returns false it stays greyed out in command bar.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.CanExecute"/>
        /// <param name="reference">Object that is currently selected in Staffing tree.</param>
        /// <returns>True, if command is to be executed.</returns>
        public Boolean CanExecute(object reference)
        {
            // The command is enabled only for a UISession selection. This type check is the only
            // guard for the cast in Execute.
            return reference is XTViewModel.UISession;
        }

        /// <summary>
        /// This function is called when module command is about to executed.
        /// If command returns false it stays greyed out in command bar.
        /// This function always called from GUI thread.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.CanExecute"/>
        /// <param name="reference">Object that is currently selected in Staffing tree.</param>
        /// <param name="requireRefresh">This parameter should be set to true if command invalidated the selected object.
        /// If so the staffing tree will invoke OnReferenceUpdate function on this module.</param>
        public void Execute(object reference, out bool requireRefresh)
        {
            // The cast always succeeds when CanExecute was honoured. Otherwise ses is null and
            // that null is passed to LoadSession.
            XTViewModel.UISession ses = reference as XTViewModel.UISession;

            // A new window is opened on every execution, so one session can have several windows
            // open at once.
            AttachmentWindow window = new AttachmentWindow();
            window.LoadSession(ses);
            window.Show();

            requireRefresh = false;
        }

        /// <summary>
        /// Returns unique id for module command.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetCommandID"/>
        public string GetCommandID()
        {
            return "SessionAttachments";
        }

        public string GetCommandTitle(object reference)
        {
            return AttachmentStrings.Strings.Header_SessionAttachments;
        }

        /// <summary>
        /// Returns UI icon of module if such.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetIcon"/>
        public Object GetIcon()
        {
            // A fresh Image is returned on each call so that the element can be placed in a new
            // parent.
            return new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/AttachmentsClient.xtmodule;component/Icons/attachment_32.png")) };
        }

        /// <summary>
        /// Returns type of icon.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetIconType"/>
        public IconType GetIconType()
        {
            return IconType.session;
        }

        /// <summary>
        /// Returns input gesture.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetInputGesture()"/>
        public string GetInputGesture()
        {
            // No shortcut is bound to this command.
            return string.Empty;
        }

        /// <summary>
        /// Returns input gesture as text.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetInputGestureText"/>
        public string GetInputGestureText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns command type.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetType"/>
        CommandType IModuleCommand.GetType()
        {
            return CommandType.Session;
        }
    }
}
