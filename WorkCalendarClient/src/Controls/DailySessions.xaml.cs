/*
 * Non-modal window listing one employee's booked sessions for one day, fetched from the current
 * backend server. Column visibility comes from the user's column settings before the data is
 * loaded, and the window layout is restored on load and saved on closing under the same key.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Persistence;
using WorkCalendarInterface.DataContracts;
using DalteRen.DataContracts;
using XTViewModel;
using XtUi.Common;
using XtUi.Common.Persistence;

namespace WorkCalendarClient.Controls
{
	public partial class DailySessions: Window
	{
		public DailySessions()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Static, so one manager is shared by every instance of this window.
		/// </summary>
		protected static PersistenceManager _persistManager = new PersistenceManager();

		public void ShowDay(int employeeID, DateTime date)
		{
			DefineColumns();
			grdDailySessions.ItemsSource = CurrentBackend.CurrentServer.Instance(0).Server.GetDailySessions(date, employeeID)
				.Where((SessionData s) => s.Date.Date == date.Date).ToList().Select((SessionData s) => new UISession(s, 0));
			Show();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_persistManager.Load(this, PersistenceHelper.Instance.GetStream("WorkCalendarDailySessionsWindow"));
			UITools.EnsureWindowVisible(this);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			PersistenceHelper.Instance.SaveWindowPosition("WorkCalendarDailySessionsWindow", this);
		}

		protected void DefineColumns()
		{
			colDate.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.Date).Enabled;
			colStart.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.Start).Enabled;
			colEnd.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.End).Enabled;
			colHours.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.Hours).Enabled;
			colPause.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.Pause).Enabled;
			colDescription.IsVisible = VMTools.Default.Columns.SessionColumns.GetColumnByID(Columns.SessionColumns.Description).Enabled;
			// Without time booking, start, end and pause are hidden whatever the column settings
			// say.
			if (VMTools.Default.UserSettings.BookingWithoutTime) {
				colStart.IsVisible = colEnd.IsVisible = colPause.IsVisible = false;
			}
		}
	}
}
