/*
 * Shows employees and employee groups in Telerik grids and offers routed commands whose
 * availability depends on the current user's access columns and on the grid selection. Changes go
 * to the backend through UIApplication.ExecuteCommand or direct EmployeeMethods calls, after which
 * the grid sources are reassigned. A single instance is kept in a static field: GetInstance
 * creates it, OpenWindow fills and shows it, and closing only hides it after saving the window,
 * grid and docking layout state. Selecting a group loads its members on a worker thread into
 * groupEmployees, which the add and remove operations build on. Module commands from
 * ClientModuleManager are attached to the menus, toolbar and key bindings for the single selected
 * employee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence;
using Telerik.Windows.Persistence.Legacy;
using XTClient.Common;
using XTClient.Common.Persistence;
using XTClient.Common.Resources;
using XTClient.Windows;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Modules;
using DalteRen.Shared;
using XtUi.Common;
using XtUi.Common.Persistence;
using XTViewModel;
using XTViewModel.VMCommand;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaktionslogik f체r Employees.xaml
    /// </summary>
    public partial class EmployeesWindow : Window
    {
        // Load and save state
        protected static PersistenceManager _persistManager = new PersistenceManager();

        /// <summary>
        /// Keys under which PersistenceHelper keeps the docking layout, the window position and the
        /// settings of both grids. Window_Loaded reads and Window_Closing writes under the same
        /// keys, so renaming one leaves the state saved under the old key unread.
        /// </summary>
        private const string EmployeesWindow_DockingLayout = "EmployeesWindow_DockingLayout";
        private const string WINDOWPERSISTKEY = "EmployeesWindow";
        private const string EMPLOYESSGRIDPERSISTKEY = "EmployeesGrid";
        private const string EMPLOYESSGROUPSGRIDPERSISTKEY = "EmployeesGroupsGrid";

        // commands
        public static RoutedCommand EmployeeEditCommand = new RoutedCommand();
        public static RoutedCommand EmployeeViewCommand = new RoutedCommand();
        public static RoutedCommand EmployeeAddCommand = new RoutedCommand();
        public static RoutedCommand EmployeeDeleteCommand = new RoutedCommand();
        public static RoutedCommand EmployeeAccessCommand = new RoutedCommand();
        public static RoutedCommand EmployeeRemoveFromActiveNodesCommand = new RoutedCommand();
        public static RoutedCommand EmployeeRemoveFromAllNodesCommand = new RoutedCommand();
        public static RoutedCommand commandClearPassword = new RoutedCommand();
        public static RoutedCommand commandSetPassword = new RoutedCommand();
        public static RoutedCommand commandExcelExport = new RoutedCommand();
        public static RoutedCommand GroupEditCommand = new RoutedCommand();
        public static RoutedCommand GroupCreateCommand = new RoutedCommand();
        public static RoutedCommand GroupDeleteCommand = new RoutedCommand();
        public static RoutedCommand GroupAddEmployeesCommand = new RoutedCommand();
        public static RoutedCommand GroupRemoveEmployeesCommand = new RoutedCommand();

        /// <summary>
        /// Built from two localized strings on every read. grdGroups_SelectionChanged appends the
        /// group name to it for the members pane header.
        /// </summary>
        public static String Caption_GroupEmployees
        {
            get
            {
                return CommonStrings.Strings.Caption_Employees + " " + CommonStrings.Strings.Caption_Group;
            }
        }

        #region Employee Commands

        /// <summary>
        /// Returning early leaves e.CanExecute at its default false, so the command stays disabled
        /// before the grid exists and while the window is hidden. Edit access plus exactly one
        /// selected row are required; a multi-row selection disables it even though SelectedItem is
        /// set.
        /// </summary>
        private void EmployeeEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess &&
                (grdEmployees.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        /// <summary>
        /// The local okHandler is handed to the dialog and returns true only when the edit command
        /// ran without an exception. On failure the exception is reported through
        /// App.HandleException and false is returned to the dialog.
        /// </summary>
        private void EmployeeEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var emp = grdEmployees.SelectedItem as UIEmployee;

            bool okHandler(EmployeeData employee, WageList wages)
            {
                try
                {
                    UIApplication.ExecuteCommand(new EmployeeEditCommandUI(employee, wages));
                    return true;
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                return false;
            }

            var wnd = new EmployeeEditWindow(okHandler) { Owner = this };
            // The employee's wage lists are fetched from the server for the selected AutoID before
            // the dialog is filled, on the UI thread.
            var lists = CurrentBackend.CurrentServer.Instance(VMTools.Default.CurrentInstanceIndex).EmployeeMethods.GetEmployeeLists(emp.Employee.AutoID);
            wnd.StartEdit(emp, new WageList(lists.Wages));
            // A true dialog result reloads the grid through ChkShowArchive_Checked, which picks
            // all or only active employees from the archive checkbox.
            if (wnd.ShowDialog() == true)
                ChkShowArchive_Checked(sender, e);
            wnd.Owner = null;
            e.Handled = true;
        }

        /// <summary>
        /// Users without edit access can still view their own record: with UserID 7 and the
        /// selected row's AutoID 7 the command is enabled, for any other row it is not.
        /// </summary>
        private void EmployeeViewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = (VMTools.Default.Columns.StaffColumns.HasEditAccess || (grdEmployees?.SelectedItem as UIEmployee)?.Employee.AutoID == VMTools.Default.UserID) &&
                (grdEmployees?.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        private void EmployeeViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var emp = grdEmployees.SelectedItem as UIEmployee;
            // The window gets a null handler and no owner; ShowReadOnly receives the employee data
            // directly.
            var wnd = new EmployeeEditWindow(null);

            wnd.ShowReadOnly(emp.Employee);
            e.Handled = true;
        }
        /// <summary>
        /// Unlike the other handlers, this requires Visibility to be exactly Visible, so a
        /// collapsed window also disables it. No selection is needed because a new employee is
        /// created.
        /// </summary>
        private void EmployeeAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility != Visibility.Visible)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasAddAccess;
        }

        /// <summary>
        /// Same flow as editing, but the handler runs a create command and the dialog starts from a
        /// blank EmployeeData wrapped in a UIEmployee.
        /// </summary>
        private void EmployeAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            bool okHandler(EmployeeData employee, WageList wages)
            {
                try
                {
                    UIApplication.ExecuteCommand(new EmployeeCreateCommandUI(employee, wages));
                    return true;
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                return false;
            }

            var wnd = new EmployeeEditWindow(okHandler) { Owner = this };
            wnd.StartAdd(new UIEmployee(new EmployeeData()));
            if (wnd.ShowDialog() == true)
                ChkShowArchive_Checked(sender, e);
            wnd.Owner = null;
            e.Handled = true;
        }

        /// <summary>
        /// Needs delete access and exactly one selected row.
        /// </summary>
        private void EmployeeDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasDeleteAccess &&
                (grdEmployees.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        /// <summary>
        /// The confirmation shows the employee's surname and first name; any answer other than Yes
        /// returns without sending anything.
        /// </summary>
        private void EmployeDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee)?.Employee;
            if (MessageBox.Show(CommonStrings.Strings.Phrase_DeleteObject,
                XTClient.Common.Resources.Strings.DeleteEmployee + " " + emp.SurName + ", " + emp.FirstName, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            try
            {
                UIApplication.ExecuteCommand(new EmployeeDeleteCommandUI(emp));
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
            // The grid is reloaded whether or not the delete command succeeded.
            ChkShowArchive_Checked(sender, e);
        }
        /// <summary>
        /// Changing access rights requires supervisor access and a single selected row.
        /// </summary>
        private void EmployeeAccessCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess &&
                (grdEmployees.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        private void EmployeeAccessExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee).Employee;
            var wnd = new EmployeeAccessWindow() { Owner = this };
            wnd.ShowWindow(emp);
            // When the edited employee is the logged-in user, the access columns that all
            // CanExecute handlers here read are refreshed.
            if (emp.AutoID == VMTools.Default.UserID)
                VMTools.Default.Columns.Refresh();
        }

        private void EmployeeRemoveFromActiveNodesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess &&
                (grdEmployees.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        /// <summary>
        /// The command runs on a worker thread through Task.Run while the busy indicator shows. The
        /// await resumes on the UI thread, so IsBusy is reset there; an exception from the command
        /// surfaces at the await, clears the indicator and goes to App.HandleException. The false
        /// argument is the only difference from the all-nodes handler below.
        /// </summary>
        private async void EmployeeRemoveFromActiveNodesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var emp = grdEmployees.SelectedItem as UIEmployee;
                busyIndicator.IsBusy = true;
                var cmd = new EmployeeRemoveFromNodesCommandUI(emp.Employee.AutoID, false);

                await Task.Run(() => UIApplication.ExecuteCommand(cmd));
                busyIndicator.IsBusy = false;
            }
            catch (Exception ex)
            {
                busyIndicator.IsBusy = false;
                App.HandleException(ex);
            }
        }

        private void EmployeeRemoveFromAllNodesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdEmployees == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess &&
                (grdEmployees.SelectedItem != null) &&
                (grdEmployees.SelectedItems.Count == 1);
        }

        /// <summary>
        /// Same flow as the active-nodes handler, with true as the second argument of
        /// EmployeeRemoveFromNodesCommandUI.
        /// </summary>
        private async void EmployeeRemoveFromAllNodesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var emp = grdEmployees.SelectedItem as UIEmployee;
                busyIndicator.IsBusy = true;
                var cmd = new EmployeeRemoveFromNodesCommandUI(emp.Employee.AutoID, true);

                await Task.Run(() => UIApplication.ExecuteCommand(cmd));
                busyIndicator.IsBusy = false;
            }
            catch (Exception ex)
            {
                busyIndicator.IsBusy = false;
                App.HandleException(ex);
            }
        }

        /// <summary>
        /// Supervisors may clear any password, other users only their own, and only with exactly
        /// one selected row. CanExecute is only ever set to true here; every other case keeps the
        /// default false.
        /// </summary>
        private void commandClearPasswordCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee)?.Employee;

            if (emp != null && (grdEmployees.SelectedItems.Count == 1))
            {
                if (VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess || emp.AutoID == VMTools.Default.UserID)
                    args.CanExecute = true;
            }
        }

        /// <summary>
        /// Sends an empty string as the new password for the selected AutoID, cast to int, without
        /// a confirmation or a message.
        /// </summary>
        private void commandClearPasswordExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee)?.Employee;
            if (emp != null)
                CurrentBackend.CurrentServer.Instance(
                    VMTools.Default.CurrentInstanceIndex).EmployeeMethods.SetNewPassword((int) emp.AutoID, string.Empty, false);
        }

        /// <summary>
        /// Same access rule as clearing, but without the single-selection count check; a selected
        /// item alone is enough.
        /// </summary>
        private void commandSetPasswordCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee)?.Employee;

            if (emp != null)
            {
                if (VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess ||
                        emp.AutoID == VMTools.Default.UserID)
                    args.CanExecute = true;
            }
        }

        /// <summary>
        /// ShowForAdmin fills newPassword by reference. If it comes back null or empty nothing is
        /// sent and no message is shown.
        /// </summary>
        private void commandSetPasswordExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var emp = (grdEmployees.SelectedItem as UIEmployee)?.Employee;

            if (emp != null)
            {
                string newPassword = string.Empty;
                var createPwWnd = new CreatePassword {Owner = this};
                createPwWnd.ShowForAdmin(ref newPassword);
                if (!string.IsNullOrEmpty(newPassword))
                {
                    CurrentBackend.CurrentServer.Instance(VMTools.Default.CurrentInstanceIndex).EmployeeMethods.SetNewPassword((int)emp.AutoID, newPassword, false);
                    MessageBox.Show(CommonStrings.Strings.Phrase_PasswordHasBeenChanged, CommonStrings.Strings.Header_SetPassword);
                }

            }
        }

        /// <summary>
        /// Writes the employee grid with column headers in ExcelML format to the chosen .xml file,
        /// starting in the configured export path. The using block closes the file before it is
        /// opened.
        /// </summary>
        private void commandExcelExportExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var saveFile = new Microsoft.Win32.SaveFileDialog();
            saveFile.DefaultExt = ".xml";
            saveFile.Filter = "Excel Files (.xml)|*.xml";
            saveFile.InitialDirectory = AppSettings.Instance.ExportPath;
            if (saveFile.ShowDialog(this) == true)
            {
                using (System.IO.Stream stream = new System.IO.FileStream(saveFile.FileName, System.IO.FileMode.Create))
                {
                    grdEmployees.Export(stream,
                        new GridViewExportOptions()
                        {
                            Format = Telerik.Windows.Controls.ExportFormat.ExcelML,
                            ShowColumnHeaders = true
                        });
                }
                // Process.Start with a file name hands the file to its associated program.
                Process.Start(saveFile.FileName);
            }
        }

        #endregion

        #region Group Commands

        /// <summary>
        /// The is-check also rejects a null selection, so no separate null test is needed.
        /// </summary>
        private void GroupEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdGroups == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess &&
                (grdGroups.SelectedItem is UIGroup);
        }

        /// <summary>
        /// Same handler pattern as the employee dialogs: the local function runs the edit command
        /// and reports success to GroupEditWindow.
        /// </summary>
        private void GroupEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var uiGroup = grdGroups.SelectedItem as UIGroup;

            bool okHandler(GroupData editedGroup)
            {
                try
                {
                    UIApplication.ExecuteCommand(new GroupEditCommandUI(editedGroup));
                    return true;
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                return false;
            }

            var wnd = new GroupEditWindow(okHandler) { Owner = this };
            wnd.StartEdit(uiGroup.Group);
            // The cached group holds what the cancelled dialog wrote into it.
            if (wnd.DialogResult != true)
            {
                // Clearing ItemsSource before assigning it again makes the grid rebind even when
                // Groups returns the same collection instance.
                VMTools.Default.RefreshGroups();
                grdGroups.ItemsSource = null;
                grdGroups.ItemsSource = VMTools.Default.Groups;
            }
            wnd.Owner = null;
            e.Handled = true;
        }

        /// <summary>
        /// Like adding employees, creating a group requires the window to be exactly Visible and
        /// needs only add access.
        /// </summary>
        private void GroupCreateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdGroups == null)
                return;
            if (Visibility != Visibility.Visible)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasAddAccess;
        }

        /// <summary>
        /// The grid is rebound inside the handler, so on success the list already holds the new
        /// group before true is returned.
        /// </summary>
        private void GroupCreateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var wnd = new GroupEditWindow(group =>
            {
                try
                {
                    UIApplication.ExecuteCommand(new GroupCreateCommandUI(group));
                    grdGroups.ItemsSource = null;
                    grdGroups.ItemsSource = VMTools.Default.Groups;
                    return true;
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
                return false;
            })
            { Owner = this };
            // The dialog starts from an empty GroupData; the Owner set above is cleared
            // afterwards.
            wnd.StartCreate(new GroupData());
            wnd.Owner = null;
            e.Handled = true;
        }

        /// <summary>
        /// Needs delete access and a UIGroup selected in grdGroups.
        /// </summary>
        private void GroupDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdGroups == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasDeleteAccess &&
                (grdGroups.SelectedItem is UIGroup);
        }

        /// <summary>
        /// The confirmation names the group; the grid is rebound only when the delete command did
        /// not throw.
        /// </summary>
        private void GroupDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grp = grdGroups.SelectedItem as UIGroup;
            if (MessageBox.Show(CommonStrings.Strings.Phrase_DeleteObject,
                CommonStrings.Strings.Caption_Group + " " + grp.Group.Name, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            try
            {
                UIApplication.ExecuteCommand(new GroupDeleteCommandUI(grp.Group));
                grdGroups.ItemsSource = null;
                grdGroups.ItemsSource = VMTools.Default.Groups;
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
        }

        /// <summary>
        /// Only edit access is checked here; the Executed handler returns quietly when no group is
        /// selected or its members are not loaded yet.
        /// </summary>
        private void GroupAddEmployeesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdGroups == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess;
        }

        /// <summary>
        /// Members of the selected group as last loaded by RefreshGroupEmployees. It is null before
        /// any group was selected and while a load is running; the add and remove operations return
        /// early in that case. Removing employees edits this list in place.
        /// </summary>
        ICollection<EmployeeData> groupEmployees;
        /// <summary>
        /// Clears the cached members first, loads them on a worker thread, and applies the result
        /// only if the same group is still selected.
        /// </summary>
        internal async Task RefreshGroupEmployees()
        {
            var group = grdGroups?.SelectedItem as UIGroup;
            if (group == null)
                return;
            groupEmployees = null;
            var loaded = await Task.Run(() =>
            {
                // The server call runs on a worker thread. The null-conditional operators leave
                // the result null when there is no server instance or no result.
                return CurrentBackend.CurrentServer.Instance(VMTools.Default.CurrentInstanceIndex)?.EmployeeMethods.GetGroupEmployees(group.Group.AutoID)?.ToList();
            });
            // Example: the user selects group A, then group B before A's load finishes. A's result
            // finds B selected and is dropped, so only B's call fills the member grid.
            if (grdGroups?.SelectedItem != group)
                return;
            groupEmployees = loaded;
            // Assigning null first forces the member grid to rebind to the new list.
            grdGroupEmployees.ItemsSource = null;
            grdGroupEmployees.ItemsSource = groupEmployees;

        }
        /// <summary>
        /// Entry point for adding employees to the selected group. It shows the busy indicator and
        /// the finally block clears it, also on the early return when no group is selected or
        /// members are not loaded.
        /// </summary>
        internal async void InternalAddEmplyoeesToSelectedGroup(IEnumerable<EmployeeData> employeesToAdd)
        {
            busyIndicator.IsBusy = true;
            try
            {
                var group = grdGroups.SelectedItem as UIGroup;
                if (group == null || groupEmployees == null)
                    return;

                await InternalAddEmplyoees(group, employeesToAdd);

            }
            finally
            {
                busyIndicator.IsBusy = false;
            }

        }
        /// <summary>
        /// Builds the full member list from the group's EmployeeIDs resolved through AllEmployees,
        /// appends each new employee whose AutoID is not yet present, and sends the whole set as a
        /// replacement. Single throws unless exactly one employee in AllEmployees matches each ID.
        /// Example: EmployeeIDs {3, 5} with employees {5, 8} to add sends 3, 5, 8.
        /// </summary>
        internal async Task InternalAddEmplyoees(UIGroup group, IEnumerable<EmployeeData> employeesToAdd)
        {
            busyIndicator.IsBusy = true;
            try
            {

                var newEmplyoees = group.Group.EmployeeIDs.Select(empID => VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID).Employee).ToList();
                foreach (var empToAdd in employeesToAdd)
                {
                    if (!newEmplyoees.Any(em => em.AutoID == empToAdd.AutoID))
                        newEmplyoees.Add(empToAdd);
                }

                UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(group.Group, newEmplyoees));
                await RefreshGroupEmployees();
            }
            finally
            {
                // Cleared in finally; when called from InternalAddEmplyoeesToSelectedGroup the
                // outer finally clears it again.
                busyIndicator.IsBusy = false;
            }
        }
        /// <summary>
        /// Returns without a prompt unless a group is selected and its members are loaded.
        /// UITools.SelectEmployees supplies the employees to add, and any exception from adding
        /// goes to App.HandleException.
        /// </summary>
        private async void GroupAddEmployeesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var group = grdGroups.SelectedItem as UIGroup;
            if (group == null || groupEmployees == null)
                return;

            var selectedEmployees = UITools.SelectEmployees();

            try
            {
                await InternalAddEmplyoees(group, selectedEmployees.Select(em => em.Employee));
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
        }

        /// <summary>
        /// Needs edit access and a selected group; the selection in the member grid is not checked,
        /// so an empty selection sends the unchanged member list.
        /// </summary>
        private void GroupRemoveEmployeesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (grdGroups == null)
                return;

            if (Visibility == Visibility.Hidden)
                return;

            e.CanExecute = VMTools.Default.Columns.StaffColumns.HasEditAccess &&
                (grdGroups.SelectedItem is UIGroup);
        }

        /// <summary>
        /// Removes the given employees from the cached groupEmployees by AutoID, skipping any not
        /// found, then sends the remaining list as the new membership and reloads it. Example:
        /// members 3, 5, 8 with 5 removed sends 3, 8.
        /// </summary>
        internal async Task InternalRemoveEmployeesFromSelectedGroup(IEnumerable<EmployeeData> employees)
        {
            var group = grdGroups.SelectedItem as UIGroup;
            if (group == null || groupEmployees == null)
                return;

            busyIndicator.IsBusy = true;
            try
            {
                foreach (var empToRemove in employees)
                {
                    var oldEmp = groupEmployees.FirstOrDefault(em => em.AutoID == empToRemove.AutoID);
                    if (oldEmp != null)
                        groupEmployees.Remove(oldEmp);
                }

                UIApplication.ExecuteCommand(new GroupSetEmployeesCommandUI(group.Group, groupEmployees));
                await RefreshGroupEmployees();
                // The return inside try still runs the finally block, so the busy indicator is
                // cleared on success, on error and after the exception has been reported.
                return;
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
            finally
            {
                busyIndicator.IsBusy = false;
            }

        }

        /// <summary>
        /// OfType keeps only EmployeeData items from the member grid selection; the sequence is
        /// enumerated only inside the removal loop.
        /// </summary>
        private async void GroupRemoveEmployeesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var employees = grdGroupEmployees.SelectedItems.OfType<EmployeeData>();
            await InternalRemoveEmployeesFromSelectedGroup(employees);
        }

        #endregion

        #region Single Like

        /// <summary>
        /// The single window shared through GetInstance; it is reset to null by Window_Closed and
        /// CloseWindow.
        /// </summary>
        protected static EmployeesWindow _instance;

        /// <summary>
        /// Creates a window on the first call or after the instance was reset; otherwise returns
        /// the existing one, including a hidden one.
        /// </summary>
        public static EmployeesWindow GetInstance()
        {
            if (_instance == null)
                _instance = new EmployeesWindow();
            return _instance;
        }

        /// <summary>
        /// Tells callers whether a window exists without creating one.
        /// </summary>
        public static bool HasInstance()
        {
            return _instance != null;
        }

        #endregion

        public EmployeesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the static field lets the next GetInstance build a new window; DataContext is
        /// dropped along with it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _instance = null;
            DataContext = null;
        }

        /// <summary>
        /// Turns the module command's gesture string into a KeyGesture and binds it with the
        /// employee as parameter. Any earlier binding for the same command is removed first, so
        /// selecting employee A and then B leaves one binding whose parameter is B.
        /// </summary>
        protected void AddModuleShortCut(ClientCommandHandler command, EmployeeData employee)
        {
            // shortcuts
            if (!string.IsNullOrWhiteSpace(command.Cmd.GetInputGesture()))
            {
                var gestureConverter = new KeyGestureConverter();
                var shortCutKey = gestureConverter.ConvertFromString(command.Cmd.GetInputGesture()) as KeyGesture;
                var keyBinding = new KeyBinding(command, shortCutKey);

                keyBinding.CommandParameter = employee;
                RemoveModuleShortCut(command);
                InputBindings.Add(keyBinding);
            }
        }

        /// <summary>
        /// Scans all input bindings, remembers the last one bound to this command, and removes it
        /// after the loop, since removing inside the foreach would change the collection being
        /// enumerated. Only one matching binding is removed per call.
        /// </summary>
        protected void RemoveModuleShortCut(ClientCommandHandler command)
        {
            KeyBinding foundBinding = null;
            foreach (var keyItem in this.InputBindings)
            {
                var keyBinding = keyItem as KeyBinding;
                if (keyBinding != null)
                {
                    if (keyBinding.Command == command)
                        foundBinding = keyBinding;
                }
            }
            if (foundBinding != null)
                this.InputBindings.Remove(foundBinding);
        }

        /// <summary>
        /// For each module command of the Edit, StaffContext or Context type, adds a menu entry, a
        /// context menu entry, a key binding and a toolbar icon, all tied to the given employee.
        /// </summary>
        private void AddModuleCommands(EmployeeData employee)
        {
            foreach (ClientCommandHandler command in ClientModuleManager.Instance.GetCommands(CommandType.Edit, CommandType.StaffContext, CommandType.Context))
            {
                UITools.AddModuleCommand(command, mnuTop, employee);
                UITools.AddModuleCommand(command, ctxEmployees, employee);
                AddModuleShortCut(command, employee);
                UITools.AddModuleIconToToolBar(command, employee, toolbarEmployeeCommand);
            }
        }

        /// <summary>
        /// Reverses AddModuleCommands for the same command types on the same four targets.
        /// </summary>
        private void RemoveModuleCommands()
        {
            foreach (ClientCommandHandler command in ClientModuleManager.Instance.GetCommands(CommandType.Edit, CommandType.StaffContext, CommandType.Context))
            {
                UITools.RemoveModuleCommand(command, mnuTop);
                UITools.RemoveModuleCommand(command, ctxEmployees);
                RemoveModuleShortCut(command);
                UITools.RemoveModuleIconFromToolBar(command, toolbarEmployeeCommand);
            }
        }

        /// <summary>
        /// Column visibility is set from the access columns before the grid is filled and shown.
        /// The logged-in user is added to the active employees and duplicates by AutoID are
        /// dropped, keeping the first.
        /// </summary>
        public void OpenWindow()
        {
            DefineColumns();

            VMTools.Default.RefreshEmployees();

            List<UIEmployee> employees = VMTools.Default.ActiveEmployees.ToList();
            employees.Add(VMTools.Default.LoginUser);

            // Example: active employees 1, 2 and login user 2 give 1, 2; login user 9 gives 1, 2,
            // 9.
            grdEmployees.ItemsSource = employees.GroupBy(em => em.Employee.AutoID).Select(g => g.First()).ToList();
            grdGroups.ItemsSource = VMTools.Default.Groups;
            Show();
            this.EnsureVisible();
            Activate();
        }

        /// <summary>
        /// Maps each grid column's UniqueName to its ColumnEmployee ID and shows the column only
        /// when the matching StaffColumns entry is enabled. Every UniqueName listed must exist in
        /// grdEmployees.Columns.
        /// </summary>
        protected void DefineColumns()
        {
            var columns = new[]
            {
                new { UniqueName = "Login", ColID = XTViewModel.ColumnEmployee.Login},
                new { UniqueName = "SurName", ColID = XTViewModel.ColumnEmployee.SurName},
                new { UniqueName = "FirstName", ColID = XTViewModel.ColumnEmployee.FirstName},
                new { UniqueName = "Initial", ColID = XTViewModel.ColumnEmployee.Initial},
                new { UniqueName = "Street", ColID = XTViewModel.ColumnEmployee.Street},
                new { UniqueName = "Department", ColID = XTViewModel.ColumnEmployee.Department},
                new { UniqueName = "PostalCode", ColID = XTViewModel.ColumnEmployee.PostalCode},
                new { UniqueName = "Place", ColID = XTViewModel.ColumnEmployee.Town},
                new { UniqueName = "PhonePrivate", ColID = XTViewModel.ColumnEmployee.PhonePrivate},
                new { UniqueName = "PhoneBusiness", ColID = XTViewModel.ColumnEmployee.PhoneBusiness},
                new { UniqueName = "FaxPrivate", ColID = XTViewModel.ColumnEmployee.FaxPrivate},
                new { UniqueName = "FaxBusiness", ColID = XTViewModel.ColumnEmployee.FaxBusiness},
                new { UniqueName = "MailPrivate", ColID = XTViewModel.ColumnEmployee.MailPrivate},
                new { UniqueName = "MailBusiness", ColID = XTViewModel.ColumnEmployee.MailBusiness},
                new { UniqueName = "MobilePrivate", ColID = XTViewModel.ColumnEmployee.MobilePrivate},
                new { UniqueName = "BirthDate", ColID = XTViewModel.ColumnEmployee.BirthDate},
                new { UniqueName = "WageIntern", ColID = XTViewModel.ColumnEmployee.WageIntern},
                new { UniqueName = "HoursPerDay", ColID = XTViewModel.ColumnEmployee.HoursPerDay},
                new { UniqueName = "VacationDaysPA", ColID = XTViewModel.ColumnEmployee.VacationDaysPA},
                new { UniqueName = "VacationDaysLeft", ColID = XTViewModel.ColumnEmployee.VacationDaysLeft},
                new { UniqueName = "OvertimeAccount", ColID = XTViewModel.ColumnEmployee.OvertimeAccount},
                new { UniqueName = "OvertimeDate", ColID = XTViewModel.ColumnEmployee.OvertimeDate},
                new { UniqueName = "ArchiveFlag", ColID = XTViewModel.ColumnEmployee.ArchiveFlag},
                new { UniqueName = "Groups", ColID = XTViewModel.ColumnEmployee.Groups},
            };

            foreach (var column in columns)
                grdEmployees.Columns[column.UniqueName].IsVisible =
                    XTViewModel.ColumnExtensions.GetColumnByID(VMTools.Default.Columns.StaffColumns, column.ColID).Enabled;
        }

        /// <summary>
        /// Each activation attaches the module commands again for the currently selected employee;
        /// AddModuleShortCut replaces existing key bindings rather than adding duplicates.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            var emp = grdEmployees?.SelectedItem as UIEmployee;
            if (emp != null)
                AddModuleCommands(emp.Employee);
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Resets a maximized window to Normal while keeping its Visibility, then restores the
        /// docking layout, the window position and both grids. A layout stream of five bytes or
        /// fewer is not passed to LoadLayout. EnsureWindowVisible runs after the position is loaded
        /// and before the grid state is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vis = Visibility;
            if (WindowState == WindowState.Maximized)
                WindowState = WindowState.Normal;
            Visibility = vis;

            // restore layout state
            var stream = XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream(EmployeesWindow_DockingLayout);
            if (stream.Length > 5)
                DockingEmployeeModule.LoadLayout(stream);

            _persistManager.Load(this, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream(WINDOWPERSISTKEY));
            this.EnsureWindowVisible();
            _persistManager.Load(grdEmployees, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream(EMPLOYESSGRIDPERSISTKEY));
            _persistManager.Load(grdGroups, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream(EMPLOYESSGROUPSGRIDPERSISTKEY));
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Closing is always cancelled and the window is only hidden, so the static instance and
        /// its grids survive. State is saved only while the window is visible.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;

            if (Visibility == Visibility.Visible)
            {
                // save only if wirklich aktiv und sichtbar
                PersistenceHelper.Instance.SaveWindowPosition(WINDOWPERSISTKEY, this);
                PersistenceHelper.Instance.SaveStream(EMPLOYESSGRIDPERSISTKEY, _persistManager.Save(grdEmployees));
                PersistenceHelper.Instance.SaveStream(EMPLOYESSGROUPSGRIDPERSISTKEY, _persistManager.Save(grdGroups));

                // save layout state
                var stream = XtUi.Common.Persistence.PersistenceHelper.Instance.GetOrCreateStream(EmployeesWindow_DockingLayout);
                DockingEmployeeModule.SaveLayout(stream);
            }

            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Right-clicking a row selects it and makes it current, with the clicked cell current too,
        /// so the context menu commands act on that row. Opening outside any row closes the menu
        /// immediately.
        /// </summary>
        private void ctxEmployees_Opened(object sender, RoutedEventArgs e)
        {
            var menu = (RadContextMenu)sender;
            var row = menu.GetClickedElement<GridViewRow>();
            if (row != null)
            {
                row.IsSelected = row.IsCurrent = true;

                var cell = menu.GetClickedElement<GridViewCell>();
                if (cell != null)
                {
                    cell.IsCurrent = true;
                }
            }
            else
                menu.IsOpen = false;
        }

        /// <summary>
        /// Runs synchronously on the window's dispatcher, so other threads can call it. It hides a
        /// visible window without activating it, removes all command bindings and resets the static
        /// instance.
        /// </summary>
        public void CloseWindow()
        {
            this.Dispatcher.Invoke(new Action(() =>
           {
               if (Visibility == Visibility.Visible)
               {
                   ShowActivated = false;
                   Hide();
               }
               this.CommandBindings.Clear();

               _instance = null;
           }));
        }

        /// <summary>
        /// Also used as the reload step after editing, adding or deleting an employee. Checked
        /// shows AllEmployees, unchecked or indeterminate shows ActiveEmployees, followed by a
        /// Rebind.
        /// </summary>
        private void ChkShowArchive_Checked(object sender, RoutedEventArgs e)
        {
            if (chkShowArchive.IsChecked == true)
            {
                grdEmployees.ItemsSource = VMTools.Default.AllEmployees;
            }
            else
            {
                grdEmployees.ItemsSource = VMTools.Default.ActiveEmployees;
            }
            grdEmployees.Rebind();
        }

        /// <summary>
        /// Module commands are attached only for exactly one selected employee; none or several
        /// selected removes them.
        /// </summary>
        private void GrdEmployees_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var emp = (grdEmployees?.SelectedItem as UIEmployee);
            if ((emp != null) && (grdEmployees.SelectedItems.Count == 1))
                AddModuleCommands(emp.Employee);
            else
                RemoveModuleCommands();
        }

        /// <summary>
        /// Loads the members of the newly selected group, then names it in the members pane header.
        /// When the selection becomes empty nothing is reloaded and the header is left as it was.
        /// </summary>
        private async void grdGroups_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var group = grdGroups?.SelectedItem as UIGroup;
            if (group != null)
            {
                await RefreshGroupEmployees();
                paneGroupEmployees.Header = (Caption_GroupEmployees + " " + group.Group.Name);

            }
        }
    }
}
