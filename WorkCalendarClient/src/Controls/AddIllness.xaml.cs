/*
 * Modal dialog editing an illness entry in the caller's vmVacationData, which is set as
 * DataContext; the add and remove modes differ only in caption. OK closes with true only if the
 * model's Validate passes, otherwise its errors are shown and the dialog stays open.
 */
using System.Windows;
using WorkCalendarInterface;
using WorkCalendarViewModel.ViewModel;
using DalteRen.DataContracts;
using XtUi.Common;

namespace WorkCalendarClient.Controls
{
	public partial class AddIllness: Window
	{
		public AddIllness()
		{
			InitializeComponent();
		}

		public bool? ShowDialog(vmVacationData model)
		{
			DataContext = model;
			txtHeader.Text = Title = WorkCalendarStrings.Strings.Caption_AddIllness;
			return ShowDialog();
		}

		public bool? ShowReverse(vmVacationData model)
		{
			DataContext = model;
			txtHeader.Text = Title = WorkCalendarStrings.Strings.Caption_RemoveIllness;
			return ShowDialog();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (!(DataContext as vmVacationData).Validate(out string errors)) {
				System.Windows.MessageBox.Show(errors, CommonStrings.Strings.Error, System.Windows.MessageBoxButton.OK,
					System.Windows.MessageBoxImage.Error);
				return;
			}
			DialogResult = true;
			Close();
		}

		private void edtStartDate_LostFocus(object sender, RoutedEventArgs e)
		{
			// Keeps the range ordered: start on the 10th and end on the 8th moves the end to the
			// 10th; an empty end also takes the start.
			if (edtEndDate.SelectedValue.GetValueOrDefault() < edtStartDate.SelectedValue.GetValueOrDefault()) {
				edtEndDate.SelectedValue = edtStartDate.SelectedValue.GetValueOrDefault();
			}
		}

		private void btnSelectEmployee_Click(object sender, RoutedEventArgs e)
		{
			EmployeeData item = UITools.SelectEmployee()?.Employee;
			if (item != null) {
				(DataContext as vmVacationData).Employee = item;
				edtEmployee.InvalidateVisual();
			}
		}
	}
}
