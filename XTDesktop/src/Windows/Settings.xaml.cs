/*
 * Modal settings editor that shows user, global and application settings. OpenSettings fills the
 * time zone list from the system and binds each settings object to its own panel. It then
 * preselects the user's stored time zone and enables several global options only for supervisor
 * access. On OK, SaveSettings writes the chosen zone's Id into the user values before the dialog
 * closes with true, and Cancel leaves the time zone entry unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DalteRen.DataContracts;
using XTViewModel;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        protected UserSettingsData _userSettings;
        protected GlobalSettingsData _globalSettings;

        public Settings()
        {
            InitializeComponent();
        }

        public bool OpenSettings(UserSettingsData userSettings, GlobalSettingsData globalSettings)
        {
            // Clearing first keeps repeated calls on the same window from adding the zones twice.
            cboTimeZone.Items.Clear();
            foreach(var item in TimeZoneInfo.GetSystemTimeZones())
                cboTimeZone.Items.Add(item);

            _userSettings = userSettings;
            _globalSettings = globalSettings;

            ctlUserSettings.DataContext = userSettings;
            ctlGlobalSettings.DataContext = globalSettings;
            ctlApplicationSettings.DataContext = XTClient.Common.Persistence.AppSettings.Instance;

            var id = (string)null;
            // When no TimeZone key exists, id stays null and the whitespace check below skips the
            // preselection.
            userSettings.UserValues.TryGetValue("TimeZone", out id);
            if(!string.IsNullOrWhiteSpace(id))
            {
                foreach(var item in cboTimeZone.Items)
                {
                    // Matches by Id because the stored value is an Id string; with no match the
                    // combo box stays unselected.
                    if(((TimeZoneInfo)item).Id == id)
                        cboTimeZone.SelectedItem = item;
                }
            }

            var supervisor = VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess;
            chkBookingWithoutTime.IsEnabled = chkDenyBookingBeforeAccountDate.IsEnabled = chkUseLDAPAuthentication.IsEnabled = chkAllowFastLogon.IsEnabled = chkDenyFutureBooking.IsEnabled = chkOnlyShowOwnSessionsGlobal.IsEnabled = supervisor;

            // A null DialogResult, as when the window is closed without either button, counts as
            // false.
            return ShowDialog() ?? false;
        }

        protected void SaveSettings()
        {
            // With nothing selected, any stored TimeZone value is kept as it was.
            if(cboTimeZone.SelectedItem != null)
                _userSettings.UserValues["TimeZone"] = ((TimeZoneInfo)cboTimeZone.SelectedItem).Id;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
