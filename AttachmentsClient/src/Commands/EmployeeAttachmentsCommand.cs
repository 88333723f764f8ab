using AttachmentsClient.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DalteRen.Modules;

namespace AttachmentsClient.Commands
{
    public class EmployeeAttachmentsCommand : IModuleCommand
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
            // The selected reference is ignored. Availability depends only on the current staff
            // edit access, not on what is selected.
            return XTViewModel.VMTools.Default.Columns.StaffColumns.HasEditAccess;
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
            // When the reference is not EmployeeData, emp is null and that null is passed on to
            // LoadEmployee.
            DalteRen.DataContracts.EmployeeData emp = reference as DalteRen.DataContracts.EmployeeData;

            // Each execution opens a new, independent window. Earlier windows are not reused or
            // closed.
            AttachmentWindow window = new AttachmentWindow();
            window.LoadEmployee(emp);
            window.Show();

            requireRefresh = false;
        }

        /// <summary>
        /// Returns unique id for module command.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetCommandID"/>
        public string GetCommandID()
        {
            // The value has to stay as it is as long as anything looks the command up by it.
            return "EmployeAttachments";
        }

        public string GetCommandTitle(object reference)
        {
            return AttachmentStrings.Strings.Header_EmployeeAttachments;
        }

        /// <summary>
        /// Returns UI icon of module if such.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetIcon"/>
        public Object GetIcon()
        {
            // A new Image is built on each call, because a WPF element can have only one visual
            // parent.
            return new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/AttachmentsClient.xtmodule;component/Icons/attachment_32.png")) };
        }

        /// <summary>
        /// Returns type of icon.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetIconType"/>
        public IconType GetIconType()
        {
            // Subject-type icon, which fits a staff context command shown for an employee.
            return IconType.subject;
        }

        /// <summary>
        /// Returns input gesture.
        /// </summary>
        /// <see cref="DalteRen.Modules.IModuleCommand.GetInputGesture()"/>
        public string GetInputGesture()
        {
            // An empty gesture means no keyboard shortcut is bound to this command.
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
            return CommandType.StaffContext;
        }
    }
}
