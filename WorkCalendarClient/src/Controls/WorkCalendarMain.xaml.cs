/*
 * A window that shows a calendar of holidays, vacations, illness and hours for the employee picked
 * in cboEmployees, and lets the user edit them. Each routed command has a CanExecute handler,
 * gated on accountancy access, and an Executed handler. Most Executed handlers open a dialog, run
 * the resulting command through UIApplication.ExecuteCommand and then call RefreshCalendar so the
 * day cells are redrawn. The _doClose flag is shared by every handler: until CloseWindow sets it,
 * closing only hides the window and saves its layout. Window_Loaded reloads that layout, and
 * vmHoursManager.Instance supplies the day data for the calendar and the info panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Forms;
using Telerik.Windows.Persistence;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Calendar;
using XTViewModel;
using DalteRen;
using DalteRen.DataContracts;
using XTDesktop.Windows;
using WorkCalendarViewModel.VMCommand;
using WorkCalendarViewModel.ViewModel;
using WorkCalendarInterface.DataContracts;
using XtUi.Common.Persistence;
using EmployeeEditWindow = XTDesktop.Windows.EmployeeEditWindow;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace WorkCalendarClient.Controls
{
	/// <summary>
	/// Interaction logic for WorkCalendarMain.xaml
	/// </summary>
	public partial class WorkCalendarMain: Window
	{
		#region RoutedCommands
        /// <summary>
        /// Static, so all instances share one command object per action; each has handlers below
        /// named commandX_CanExecute and commandX_Executed.
        /// </summary>
        public static RoutedCommand commandAddHoliday = new RoutedCommand();
        public static RoutedCommand commandRemoveHoliday = new RoutedCommand();

        public static RoutedCommand commandAddVacation = new RoutedCommand();
        public static RoutedCommand commandRemoveVacation = new RoutedCommand();

        public static RoutedCommand commandAddIllness = new RoutedCommand();
        public static RoutedCommand commandRemoveIllness = new RoutedCommand();

        public static RoutedCommand commandHoursExport = new RoutedCommand();
        public static RoutedCommand commandCalculateHours = new RoutedCommand();

        public static RoutedCommand commandSessionList = new RoutedCommand();
        public static RoutedCommand commandEditSpecialHours = new RoutedCommand();
        public static RoutedCommand commandEditHours = new RoutedCommand();
        public static RoutedCommand commandReload = new RoutedCommand();
        public static RoutedCommand commandFillVacationAccount = new RoutedCommand();
		#endregion
        
		protected List<EmployeeData> _employess;
        /// <summary>
        /// Set only by CloseWindow. While it is false, Window_Closing cancels the close and hides
        /// the window. Once it is true, each CanExecute handler returns before assigning, so
        /// CanExecute keeps its default false and the commands are disabled during shutdown.
        /// </summary>
        protected bool _doClose = false;

        /// <summary>
        /// Static, so one manager serves every instance; it saves and loads the window state under
        /// the key "WorkCalendarWindow".
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();

        /// <summary>
        /// Static handle to the calendar of the most recently constructed window, assigned in the
        /// constructor.
        /// </summary>
        public static RadCalendar calendarControl = null;

        private void commandAddHoliday_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Returning here leaves args.CanExecute at its default false.
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandAddHoliday_Executed(object sender, ExecutedRoutedEventArgs args)
        {            
            AddHoliday dlg = new AddHoliday { Owner = this };
            // The selected date may be null when no day is selected; it is passed to the dialog as
            // it is.
            if (dlg.ShowDialog(ctlMainCalendar.SelectedDate) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new SetHolidayCommand(dlg.Holiday, dlg.Repeat, dlg.Remark));
                    // After the command succeeds, the main window's last-command header is
                    // updated, the calendar is redrawn, and the info panel is rebound to the
                    // display date rather than the selected date.
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                    
                    RefreshCalendar();
                    pnlInfo.DataContext = vmHoursManager.Instance.GetDay(ctlMainCalendar.DisplayDate);
                }
                catch (Exception ex)
                {
                    // Any failure while running the command goes to the application's central
                    // handler, so the calendar is left as it was.
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandRemoveHoliday_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandRemoveHoliday_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            AddHoliday dlg = new AddHoliday();
            // The same dialog class is opened through ShowReverse for removal, and its Holiday and
            // Remark feed RemoveHolidayCommand.
            if (dlg.ShowReverse(ctlMainCalendar.SelectedDate) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new RemoveHolidayCommand(dlg.Holiday, dlg.Remark));
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                    
                    RefreshCalendar();
                    pnlInfo.DataContext = vmHoursManager.Instance.GetDay(ctlMainCalendar.DisplayDate);
                }
                catch (Exception ex)
                {
                   XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandAddVacation_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandAddVacation_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The vacation is pre-filled with the selected employee, if any, and a single day. The
            // same object is handed to the dialog and then to SetVacationCommand.
            vmVacationData vacation = new vmVacationData();
            EmployeeData employee = cboEmployees.Value;
            if(employee != null)
            {
                vacation.Employee = employee;
            }
            
            // With no day selected, GetSelectedDate falls back to today's UTC date, so Start and
            // End both hold that day.
            vacation.Start = GetSelectedDate();
            vacation.End = vacation.Start;

            AddVacation dlg = new AddVacation { Owner = this };
            if (dlg.ShowDialog(vacation) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new SetVacationCommand(vacation));
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                    
                    RefreshCalendar();
                    pnlInfo.DataContext = vmHoursManager.Instance.GetDay(ctlMainCalendar.DisplayDate);
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandRemoveVacation_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandRemoveVacation_Executed(object sender, ExecutedRoutedEventArgs args)
        {            
            // The removal form is built the same way as the add form and goes through ShowReverse
            // and RemoveVacationCommand.
            vmVacationData vacation = new vmVacationData();
            EmployeeData employee = cboEmployees.Value;
            if(employee != null)
            {
                vacation.Employee = employee;
            }

            vacation.Start = GetSelectedDate();
            vacation.End = vacation.Start;

            AddVacation dlg = new AddVacation { Owner = this };
            if (dlg.ShowReverse(vacation) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new RemoveVacationCommand(vacation));
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                    
                    RefreshCalendar();
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandAddIllness_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandAddIllness_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // Illness reuses vmVacationData, pre-filled the same way as a vacation, but goes
            // through the AddIllness dialog and SetIllnessCommand.
            vmVacationData vacation = new vmVacationData();
            EmployeeData employee = cboEmployees.Value;
            if (employee != null)
            {
                vacation.Employee = employee;
            }

            vacation.Start = GetSelectedDate();
            vacation.End = vacation.Start;

            AddIllness dlg = new AddIllness { Owner = this };
            if (dlg.ShowDialog(vacation) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new SetIllnessCommand(vacation));
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                    
                    RefreshCalendar();
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandRemoveIllness_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandRemoveIllness_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            vmVacationData vacation = new vmVacationData();
            EmployeeData employee = cboEmployees.Value;
            if (employee != null)
            {
                vacation.Employee = employee;
            }

            vacation.Start = GetSelectedDate();
            vacation.End = vacation.Start;

            AddIllness dlg = new AddIllness { Owner = this };
            if (dlg.ShowReverse(vacation) == true)
            {
                try
                {
                    UIApplication.ExecuteCommand(new RemoveIllnessCommand(vacation));
                    MainWindow.GetInstance().RefreshLastCommandHeader();

                    RefreshCalendar();
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void commandHoursExport_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            HourOverview dlg = new HourOverview();
            EmployeeData employee = cboEmployees.Value;
            // -1 is passed as the employee ID when no employee is selected.
            dlg.ShowExport(employee != null ? employee.AutoID : -1, GetSelectedDate());
        }

        private void commandCalculateHours_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if(_doClose) return;
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandCalculateHours_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            HourOverview dlg = new HourOverview();
            // The overtime fields are re-read from a refreshed employee list once the hour dialog
            // closes.
            dlg.Closed += (s, a) => { UpdateOvertimeInfo(); };
            EmployeeData employee = cboEmployees.Value;
            dlg.ShowCalculate(employee != null ? employee.AutoID : -1, GetSelectedDate());
        }

        /// <summary>
        /// Refreshes the employee list and then looks up the selected employee again by AutoID,
        /// because cboEmployees.Value still holds the object loaded earlier. It returns without
        /// change when no employee is selected or the ID is no longer in the list. SingleOrDefault
        /// throws if two entries share the same AutoID.
        /// </summary>
        private void UpdateOvertimeInfo()
        {
            var employee = cboEmployees.Value;
            if (employee == null) return;
            VMTools.Default.RefreshEmployees();
            employee = VMTools.Default.AllEmployees.SingleOrDefault(em => em.Employee.AutoID == employee.AutoID)?.Employee;
            if (employee == null) return;
            edtHoursAccount.Text = InterfaceTools.DurationToStr(employee.OvertimeAccount, false);
            edtAccountDate.Text = employee.OvertimeDate?.ToShortDateString() ?? string.Empty;
        }

        private void commandSessionList_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            SessionList dlg = new SessionList();
            EmployeeData employee = cboEmployees.Value;
            dlg.ShowExport(employee != null ? employee.AutoID : -1, GetSelectedDate());
        }

        private void commandEditSpecialHours_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (_doClose) return;
            // All three must hold: accountancy access, a positive selected employee ID, and a
            // selected day.
            args.CanExecute = 
                VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess &&
                vmHoursManager.Instance.SelectedEmpID > 0 &&
                ctlMainCalendar.SelectedDate != null;
        }

        private void commandEditSpecialHours_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The same conditions are checked again before the cast on the next lines, which would
            // throw on a null SelectedDate.
            if (ctlMainCalendar.SelectedDate == null || vmHoursManager.Instance.SelectedEmpID <= 0) return;
            
            EditSpecialHours dlg = new EditSpecialHours();
            HoursDayData data = vmHoursManager.Instance.GetDay((DateTime)ctlMainCalendar.SelectedDate);
            dlg.DataContext = data;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The day object the dialog edited is saved as it is. If the dialog is
                    // cancelled, the else branch calls RefreshCalendar, which invalidates the
                    // hours manager and redraws the days.
                    vmHoursManager.Instance.SaveDay(data);
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
            else
                RefreshCalendar();
            
        }

        private void commandEditHours_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (_doClose) return;

            // Hours can be edited only after the overtime date of the logged-in user
            // (VMTools.Default.UserID), not of the selected employee. For example, with
            // OvertimeDate on the 31st, selecting the 31st keeps the command disabled and
            // selecting the 1st of the next month enables it. The user must also be found in
            // EmployeeList.
            EmployeeData user = VMTools.Default.EmployeeList.SingleOrDefault(em => em.Employee.AutoID == VMTools.Default.UserID)?.Employee;
            if (user == null) return;

            // MinValue stands in when no day is selected; the SelectedDate check below then
            // disables the command anyway.
            DateTime selected = ctlMainCalendar.SelectedDate ?? DateTime.MinValue;
            if (user.OvertimeDate.HasValue && user.OvertimeDate.Value >= selected) return;

            args.CanExecute =
                VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess &&
                vmHoursManager.Instance.SelectedEmpID > 0 &&
                ctlMainCalendar.SelectedDate != null;
        }

        private void commandEditHours_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            if (ctlMainCalendar.SelectedDate == null || vmHoursManager.Instance.SelectedEmpID <= 0) return;

            // The lock checks from CanExecute are repeated here, so the dialog opens only under
            // the same conditions.
            EmployeeData user = VMTools.Default.EmployeeList.SingleOrDefault(em => em.Employee.AutoID == VMTools.Default.UserID)?.Employee;
            if (user == null) return;

            DateTime selected = (DateTime)ctlMainCalendar.SelectedDate;
            if (user.OvertimeDate.HasValue && user.OvertimeDate.Value >= selected) return;

            EditHours dlg = new EditHours();
            HoursDayData data = vmHoursManager.Instance.GetDay(selected);
            dlg.DataContext = data;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    vmHoursManager.Instance.SaveDay(data);
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
            else
                RefreshCalendar();
        }

        private void commandReload_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            RefreshCalendar();
        }

        private void commandFillVacationAccount_CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (this._doClose) {
                return;
            }
            args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess;
        }

        private void commandFillVacationAccount_Executed(object sender, ExecutedRoutedEventArgs args)
        {
            EmployeeData employee = cboEmployees.Value;
            if (employee != null) {
                // Nothing happens when no employee is selected.
                FillEmployeeUI.Perform(employee.AutoID, this);
            }
        }

        public WorkCalendarMain()
        {
            InitializeComponent();
            // The static field is overwritten by each new instance.
            calendarControl = ctlMainCalendar;
        }

        public void RefreshCalendar()
        {
			// The hours manager is invalidated first. Setting DayTemplateSelector to null and then
			// back makes the calendar choose its day templates again, so every visible day cell is
			// rebuilt from the current data.
			vmHoursManager.Instance.Invalidate();
            System.Windows.Controls.DataTemplateSelector s = ctlMainCalendar.DayTemplateSelector;
			ctlMainCalendar.DayTemplateSelector = null;
			ctlMainCalendar.DayTemplateSelector = s;
        }

        private DateTime GetSelectedDate()
        {
            // The fallback uses the UTC date, which around midnight can differ from the local
            // date.
            DateTime dt = DateTime.UtcNow.Date;
            if(ctlMainCalendar.SelectedDate != null)
            {
                dt = (DateTime) ctlMainCalendar.SelectedDate;
            }
            return dt;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The saved layout is applied before Init and before the week start and window state
            // are forced below.
            _persistManager.Load(this, PersistenceHelper.Instance.GetStream("WorkCalendarWindow"));
            
            Init();
            ctlMainCalendar.FirstDayOfWeek = DayOfWeek.Monday;

            // A maximized state, whether restored from the layout or set in the window, is reset
            // to Normal.
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;

            this.Visibility = Visibility.Visible;

            RefreshCalendar();

            this.ShowInTaskbar = true;
        }

        public void CloseWindow()
        {
            _doClose = true;
            Close();
        }

        /// <summary>
        /// Unless CloseWindow started the close, the close is cancelled, the layout is saved and
        /// the window is only hidden. The same instance is reused and a later Loaded or Activated
        /// redraws it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(!_doClose) 
            {
                e.Cancel = true;
                PersistenceHelper.Instance.SaveStream("WorkCalendarWindow", _persistManager.Save(this));
                this.Visibility = Visibility.Hidden;
            }
        }

        private void ctlMainCalendar_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each time the window is activated, the info panel is rebound to the display date and
            // the calendar is redrawn.
            pnlInfo.DataContext = vmHoursManager.Instance.GetDay(ctlMainCalendar.DisplayDate);
            RefreshCalendar();
            this.ShowInTaskbar = true;
        }

        public void Init()
        {
            // The overtime account and account date fields, with their labels, are shown only when
            // the staff columns with these IDs are enabled. Hidden keeps their space in the
            // layout.
            lblHoursAccount.Visibility = edtHoursAccount.Visibility = VMTools.Default.Columns.StaffColumns.GetColumnByID(18).Enabled ? Visibility.Visible : Visibility.Hidden;
            lblAccountDate.Visibility = edtAccountDate.Visibility = VMTools.Default.Columns.StaffColumns.GetColumnByID(28).Enabled ? Visibility.Visible : Visibility.Hidden;
            // The current user is preselected in the employee box.
            cboEmployees.EmployeeID = VMTools.Default.UserID;
			// The returned day is discarded here.
			vmHoursManager.Instance.GetDay(DateTime.Now);			
        }

        private void cboEmployees_ValueChanged(object sender, EventArgs e)
        {
            // The busy indicator is turned on first. DoEvents then pumps pending messages so the
            // indicator can appear before the redraw runs on the UI thread.
            this.busyIndicator.IsBusy = true;
            var employee = cboEmployees.Value;
            if (employee != null)
            {
                // SelectedEmpID is only assigned when an employee is present, so clearing the box
                // keeps the previous ID in the hours manager.
                vmHoursManager.Instance.SelectedEmpID = employee.AutoID;
                edtName.Text = employee.DisplayName;
            }
            else
            {
                edtName.Text = String.Empty;
            }
            // The lifted comparison is false when employee is null, so a missing employee or one
            // with AutoID 0 or less clears both overtime fields.
            if (employee?.AutoID > 0)
            {
                edtHoursAccount.Text = InterfaceTools.DurationToStr(employee.OvertimeAccount, false);
                edtAccountDate.Text = employee.OvertimeDate?.ToShortDateString() ?? string.Empty;
            }
            else
            {
                edtHoursAccount.Text = string.Empty;
                edtAccountDate.Text = string.Empty;
            }
            System.Windows.Forms.Application.DoEvents();
			RefreshCalendar();
            this.busyIndicator.IsBusy = false;
        }

        private void ctlMainCalendar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking opens that day's sessions only when a day is selected and the
            // selected employee has a positive AutoID.
            if(ctlMainCalendar.SelectedDate != null && cboEmployees.Value != null)
            {
                if(cboEmployees.Value.AutoID <= 0) return;
                DailySessions dlg = new DailySessions();
                dlg.ShowDay(cboEmployees.Value.AutoID, (DateTime) ctlMainCalendar.SelectedDate);
            }
        }

        private void ctlMainCalendar_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            // The info panel follows the display date, that is, the month being browsed, rather
            // than the selected day.
            pnlInfo.DataContext = vmHoursManager.Instance.GetDay(ctlMainCalendar.DisplayDate);
        }

        private void BtnShowEmployee_Click(object sender, RoutedEventArgs e)
        {
            if (cboEmployees.Value != null)
            {
				// The selected employee is shown in the employee editor through ShowReadOnly.
				new EmployeeEditWindow(null).ShowReadOnly(cboEmployees.Value);
            }
        }
    }
}
