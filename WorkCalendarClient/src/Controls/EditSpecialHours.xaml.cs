/*
 * Dialog for an HoursDayData set as DataContext that shows the employee's display name on load and
 * accepts OK only when special hours are zero or a remark is present.
 */
using System.Linq;
using System.Windows;
using DalteRen.DataContracts;
using XTViewModel;

namespace WorkCalendarClient.Controls
{
	public partial class EditSpecialHours: Window
	{
		public EditSpecialHours()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			var hourData = DataContext as WorkCalendarInterface.DataContracts.HoursDayData;
			// SingleOrDefault throws if two list entries share the ID; with no match the name
			// field is left as is.
			EmployeeData item = VMTools.Default.EmployeeList.SingleOrDefault(em => 
				em.Employee.AutoID == hourData.EmployeeID)?.Employee;
			if (item != null)
				edtName.Text = item.DisplayName;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			var hourData = DataContext as WorkCalendarInterface.DataContracts.HoursDayData;
			if (hourData.SpecialHours == decimal.Zero || !string.IsNullOrWhiteSpace(hourData.Remark)) {
				DialogResult = true;
				Close();
			} else MessageBox.Show(WorkCalendarStrings.Strings.Error_RemarkRequired, CommonStrings.Strings.Error, MessageBoxButton.OK);
		}
	}
}
