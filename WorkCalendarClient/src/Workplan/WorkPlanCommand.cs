/*
 * Context command that opens a work plan window for the employee passed as the reference. It is
 * enabled only when the current user has both staff-column edit access and accountancy access. It
 * supplies a calendar icon loaded from the module's packed resources.
 */
using System;
using System.Windows.Controls;
using DalteRen.Modules;
using DalteRen.DataContracts;
using static XTViewModel.VMTools;

namespace WorkCalendarClient.Workplan
{
    public class WorkPlanCommand : IModuleCommand
    {
        public bool CanExecute(object reference)
        {
            // The reference is ignored; availability depends only on these two access flags from
            // VMTools.Default.
            return Default.Columns.StaffColumns.HasEditAccess && Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        public void Execute(object reference, out bool requireRefresh)
        {
            // A reference that is not EmployeeData becomes null and is still passed to Show; a new
            // window is created on every execution.
            EmployeeData selectedEmployee = reference as EmployeeData;
            WorkplanWindow window = new WorkplanWindow();

            window.Show(selectedEmployee);
            requireRefresh = false;
        }

        public string GetCommandID()
        {
            return "WorkPlanEdit";
        }

        public string GetCommandTitle(object reference)
        {
            return WorkCalendarStrings.Strings.Caption_Workplan;
        }

        public object GetIcon()
        {
            Image img = new Image();
            // A new Image with a pack URI into the WorkCalendarClient.xtmodule resources is built
            // on every call and paired with IconType.IconImage below.
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/WorkCalendarClient.xtmodule;component/Icon/calendar_32.png"));
            return img;
        }

        public IconType GetIconType()
        {
            return IconType.IconImage;
        }

        public string GetInputGesture()
        {
            return String.Empty;
        }

        public string GetInputGestureText()
        {
            return String.Empty;
        }

        /// <summary>
        /// As an explicit interface implementation, this GetType does not hide object.GetType on
        /// the class, unlike the one in ShowWorkCalendarCommand.
        /// </summary>
        CommandType IModuleCommand.GetType()
        {
            return CommandType.Context;
        }
    }
}
