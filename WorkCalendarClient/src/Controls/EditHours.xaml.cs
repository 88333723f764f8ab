/*
 * Confirms an HoursDayData edit only when special hours are zero or a remark is given; 2 hours
 * with a blank remark shows an error and the dialog stays open.
 */
using System.Windows;
using WorkCalendarInterface.DataContracts;
using WorkCalendarStrings;

namespace WorkCalendarClient.Controls
{
	public partial class EditHours: Window
	{
		public EditHours()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			var hourData = DataContext as HoursDayData;
			if (hourData.SpecialHours == decimal.Zero || !string.IsNullOrWhiteSpace(hourData.Remark)) {
				DialogResult = true;
				Close();
			} else MessageBox.Show(Strings.Error_RemarkRequired, CommonStrings.Strings.Error, MessageBoxButton.OK);
		}
	}
}
