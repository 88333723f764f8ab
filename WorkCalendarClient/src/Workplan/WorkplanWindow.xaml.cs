/*
 * Shows one employee's workplan periods, which are loaded from the server into a vmWorkplan whose
 * Periods feed the grid. Add, edit and delete run through static routed commands. Each one opens
 * the edit dialog or a confirmation and passes the result to a UI command via
 * UIApplication.ExecuteCommand. It reports any exception through App.HandleException and then
 * reloads the list from the server. Open the window with Show(employee), because that call fills
 * Data, which the commands read.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WorkCalendarInterface.DataContracts;
using WorkCalendarViewModel;
using WorkCalendarViewModel.VMCommand;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;
using XTViewModel.VMCommand;
using XTDesktop;

namespace WorkCalendarClient.Workplan
{
	/// <summary>
	/// Interaktionslogik für WorkplanWindow.xaml
	/// </summary>
	public partial class WorkplanWindow : Window
	{
		public static RoutedCommand AddWorkplanCommand = new RoutedCommand();
		public static RoutedCommand EditWorkplanCommand = new RoutedCommand();
		public static RoutedCommand DeleteWorkplanCommand = new RoutedCommand();
		/// <summary>
		/// InitData replaces this on every reload; the commands build their UI commands against it.
		/// </summary>
		vmWorkplan Data;

		void AddWorkplanCommand_CanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			// Only accountancy or supervisor access may add; edit and delete need just a selected
			// row.
			args.CanExecute = VMTools.Default.Columns.GlobalAccess.HasAccountancyAccess || VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess;
		}

		void AddWorkplanCommand_Executed(object sender, ExecutedRoutedEventArgs args)
		{
			// Defaults: valid from today's UTC date with no end, Monday to Friday at the
			// employee's daily hours and weekends free, e.g. 8 hours per day gives 8,8,8,8,8,0,0.
			WorkplanData newentry = new WorkplanData { EmployeeID = Data.Employee.AutoID };
			newentry.ValidFrom = DateTime.UtcNow.Date;
			newentry.ValidUntil = SharedConst.MAXDATE;
			newentry.HoursMon = newentry.HoursTue = newentry.HoursWed = newentry.HoursThu = newentry.HoursFri = Data.Employee.HoursPerDay;
			newentry.HoursSat = newentry.HoursSun = 0;
			vmWorkplanEntry vm = new vmWorkplanEntry(newentry);
			var dlg = new WorkplanEditWindow { Owner = this };
			if (dlg.ShowCreate(vm).GetValueOrDefault())
			{
				try
				{
					UIApplication.ExecuteCommand(new WorkplanAddCommandUI(Data, vm));
				}
				catch (Exception e)
				{
					App.HandleException(e);
				}
				// Reloads even after a failure so the grid matches the server's state.
				InitData(Data.Employee);
			}
		}

		void EditWorkplanCommand_CanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			vmWorkplanEntry vm = grdWorkplans?.SelectedItem as vmWorkplanEntry;
			args.CanExecute = vm != null;
		}

		void EditWorkplanCommand_Executed(object sender, ExecutedRoutedEventArgs args)
		{
			vmWorkplanEntry vm = grdWorkplans?.SelectedItem as vmWorkplanEntry;
			if (vm == null)
				return;
			// The dialog writes into vm, so a copy of the values from before editing is taken for
			// the edit command.
			WorkplanData oldentry = (vm as WorkplanData).Clone() as WorkplanData;
			var dlg = new WorkplanEditWindow { Owner = this };
			if (dlg.ShowEdit(vm).GetValueOrDefault())
			{
				try
				{
					UIApplication.ExecuteCommand(new WorkplanEditCommandUI(Data, vm, oldentry));
				}
				catch (Exception e)
				{
					App.HandleException(e);
				}
				InitData(Data.Employee);
			}
			else
				InitData(Data.Employee);
		}

		void DeleteWorkplanCommand_CanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			vmWorkplanEntry vm = grdWorkplans?.SelectedItem as vmWorkplanEntry;
			args.CanExecute = vm != null;
		}

		void DeleteWorkplanCommand_Executed(object sender, ExecutedRoutedEventArgs args)
		{
			vmWorkplanEntry vm = grdWorkplans?.SelectedItem as vmWorkplanEntry;
			if (vm == null)
				return;
			if (MessageBox.Show(WorkCalendarStrings.Strings.Caption_Workplan + Environment.NewLine + CommonStrings.Strings.Phrase_DeleteObject, CommonStrings.Strings.Header_ObjectDelete, MessageBoxButton.YesNo) == MessageBoxResult.No)
			{
				args.Handled = true;
				return;
			}
			try
			{
				UIApplication.ExecuteCommand(new WorkplanDeleteCommandUI(Data, vm));
			}
			catch (Exception e)
			{
				App.HandleException(e);
			}
			InitData(Data.Employee);
		}

		public WorkplanWindow()
		{
			InitializeComponent();
		}

		void InitData(EmployeeData employee)
		{
			// Fetches from server instance 0 and replaces Data, so the grid's rows are new objects
			// after each reload.
			ICollection<WorkplanData> orgdata = WorkCalCurrentServer.Instance(0).Server.GetWorkplan(employee.AutoID);
			Data = new vmWorkplan(orgdata, employee);
			grdWorkplans.ItemsSource = Data.Periods;
		}

		public void Show(EmployeeData employee)
		{
			Title = WorkCalendarStrings.Strings.Caption_Workplan + " " + employee.DisplayName;
			InitData(employee);
			Show();
		}

		private void GrdWorkplans_SelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			// Points the detail section at the selected row, or at null when nothing is selected.
			sectionInfo.DataContext = grdWorkplans.SelectedItem;
		}
	}
}
