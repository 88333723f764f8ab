/*
 * Modal dialog that collects a holiday date, remark and repeat count for adding or, with the
 * repeat row hidden, removing; callers read the public properties after a true result.
 */
using System;
using System.Windows;
using XTViewModel;

namespace WorkCalendarClient.Controls
{
	public partial class AddHoliday: Window
	{
		public string Remark { get; set; }
		public int Repeat { get; set; }
		public DateTime Holiday { get; set; }

		public AddHoliday()
		{
			InitializeComponent();
		}

		public bool? ShowDialog(DateTime? initDate)
		{
			txtHeader.Text = Title = WorkCalendarStrings.Strings.Caption_AddHoliday;
			if (initDate.HasValue)
				edtDate.SelectedValue = initDate.Value;
			return ShowDialog();
		}

		public bool? ShowReverse(DateTime? initDate)
		{
			txtHeader.Text = Title = WorkCalendarStrings.Strings.Caption_RemoveHoliday;
			if (initDate.HasValue)
				edtDate.SelectedValue = initDate.Value;
			// Zero height collapses the repeat row; OK still copies its editor into Repeat.
			rowRepeatHoliday.Height = new GridLength(0);
			return ShowDialog();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			Remark = edtRemark.Text;
			Repeat = Convert.ToInt32(edtRepeat.Value);
			// Drops the time of day; an empty selection yields DateTime.MinValue.
			Holiday = edtDate.SelectedValue.GetValueOrDefault().Date;
			DialogResult = true;
			Close();
		}

	}
}
