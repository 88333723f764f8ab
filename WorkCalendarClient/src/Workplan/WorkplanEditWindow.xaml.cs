/*
 * A dialog that edits one workplan entry in place: the caller's entry becomes the DataContext, so
 * the controls work on it directly. The caller reads the ShowDialog result from ShowCreate or
 * ShowEdit to decide whether to save. ShowCreate lets the validity bounds be set; ShowEdit locks
 * them. Checking a bound's checkbox hides its date field.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WorkCalendarInterface.DataContracts;
using WorkCalendarViewModel;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;

namespace WorkCalendarClient.Workplan
{
	/// <summary>
	/// Interaktionslogik für WorkplanEditWindow.xaml
	/// </summary>
	public partial class WorkplanEditWindow : Window
	{
		public WorkplanEditWindow()
		{
			InitializeComponent();
		}

		public bool? ShowCreate(vmWorkplanEntry entry)
		{
			EmployeeData employee = VMTools.Default.AllEmployees.SingleOrDefault(em => em.Employee.AutoID == entry.EmployeeID).Employee;
			Title = WorkCalendarStrings.Strings.Caption_Workplan + " " + employee.DisplayName;
			DataContext = entry;
			edtStartDate.IsEnabled = chkStartCheck.IsEnabled = edtEndDate.IsEnabled = chkEndCheck.IsEnabled = true;
			edtStartDate.Visibility = entry.ValidFromStart ? Visibility.Hidden : Visibility.Visible;
			edtEndDate.Visibility = entry.ValidUntilEnd ? Visibility.Hidden : Visibility.Visible;
			return ShowDialog();
		}

		public bool? ShowEdit(vmWorkplanEntry entry)
		{
			EmployeeData employee = VMTools.Default.AllEmployees.SingleOrDefault(em => em.Employee.AutoID == entry.EmployeeID).Employee;
			Title = WorkCalendarStrings.Strings.Caption_Workplan + " " + employee.DisplayName;
			DataContext = entry;
			// Locking the bounds keeps an edited entry on its existing period; only ShowCreate
			// lets them be chosen.
			edtStartDate.IsEnabled = chkStartCheck.IsEnabled = edtEndDate.IsEnabled = chkEndCheck.IsEnabled = false;
			return ShowDialog();
		}

		private void BtnOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			// No DialogResult is set, so the caller's GetValueOrDefault treats this as cancelled.
			Close();
		}

		private void BtnSetMonToFri_Click(object sender, RoutedEventArgs e)
		{
			// Copies the one Mon–Fri value into all five weekday hours, e.g. 7.5 gives 7.5 for
			// Monday through Friday while Saturday and Sunday keep theirs.
			vmWorkplanEntry entry = DataContext as vmWorkplanEntry;
			((WorkplanData)entry).HoursMon
				= ((WorkplanData)entry).HoursTue
				= ((WorkplanData)entry).HoursWed
				= ((WorkplanData)entry).HoursThu
				= ((WorkplanData)entry).HoursFri
				= edtMonToFriHours.Value;
			// The hours are written through the base data type, so a change notification on the
			// entry is needed for the bound fields to show them.
			entry.NotifyPropertyChanged("");
		}

		private void chkStartCheck_Click(object sender, RoutedEventArgs e)
		{
			edtStartDate.Visibility = chkStartCheck.IsChecked.GetValueOrDefault() ? Visibility.Hidden : Visibility.Visible;
		}

		private void chkEndCheck_Click(object sender, RoutedEventArgs e)
		{
			edtEndDate.Visibility = chkEndCheck.IsChecked.GetValueOrDefault() ? Visibility.Hidden : Visibility.Visible;
		}
	}
}
