/*
 * Dialog that shows the result of an update check and can download and apply an update. Show picks
 * the labels to display from the UpdateState, while ShowForRequiredUpdate also hides the close
 * button. The update button gets an update source from the first backend server and subscribes to
 * its status, progress and completion events. It then starts the download into the temp folder on
 * a worker thread, so each handler routes its UI changes through the Dispatcher. On success the
 * completion handler passes the result to the update manager and ends the process.
 */
using CommonStrings;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using DalteRen;
using XTViewModel;
using DalteRen.DataContracts;
using System.Configuration;
using System.IO;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaktionslogik für UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            InitializeComponent();
        }

        public void Show(UpdateResult updResult)
        {
            // Everything starts collapsed, so only the elements for the matching state become
            // visible; a state not listed in the switch leaves all of them hidden.
            txtState.Visibility = lblNoUpdateAvailable.Visibility = lblConnectionProblem.Visibility = lblUpdateAvailable.Visibility = lblUpdateRequired.Visibility = btnUpdate.Visibility = Visibility.Collapsed;

            switch(updResult.State)
            {
            case UpdateState.actual:
                lblNoUpdateAvailable.Visibility = Visibility.Visible;
                break;
            case UpdateState.updateAvailable:
                lblUpdateAvailable.Visibility = btnUpdate.Visibility = Visibility.Visible;
                break;
            case UpdateState.updateRequired:
                lblUpdateRequired.Visibility = btnUpdate.Visibility = Visibility.Visible;
                break;
            case UpdateState.connectionProblem:
                lblConnectionProblem.Visibility = Visibility.Visible;
                break;
            }

            ShowDialog();
        }

        public void ShowForRequiredUpdate()
        {
            // Unlike Show, the close button is collapsed too, leaving the update button as the
            // only button shown.
            btnClose.Visibility = lblNoUpdateAvailable.Visibility = lblConnectionProblem.Visibility = lblUpdateAvailable.Visibility = lblUpdateRequired.Visibility = btnUpdate.Visibility = Visibility.Collapsed;

            btnUpdate.Visibility = lblUpdateRequired.Visibility = Visibility.Visible;
            txtState.Visibility = Visibility.Visible; txtState.Text = string.Empty;

            ShowDialog();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            txtState.Visibility = Visibility.Visible; txtState.Text = Strings.Phrase_DownloadingUpdate;

            // Instance(0) selects the first backend; its server supplies the update source used
            // for the download.
            var server = CurrentBackend.CurrentServer.Instance(0).Server;

            var updateSource = server.GetUpdateSource();
            updateSource.DownloadCompleted += updateSource_DownloadCompleted;
            updateSource.DownloadProgressChange += updateSource_DownloadProgressChange;
            updateSource.StatusChange += updateSource_StatusChange;

            // Without the HttpUpdateFolder app setting the URI becomes an empty string; otherwise
            // /_Update.zip is appended to the configured folder.
            string uri = ConfigurationManager.AppSettings["HttpUpdateFolder"]; uri = (uri != null) ? uri + "/_Update.zip" : string.Empty;
            string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "_Update.zip");

            // Running the download on a thread-pool thread keeps the window responsive while the
            // file is fetched.
            Task.Run(() => {
                updateSource.StartDownload(uri, fileName);
            });
        }

        private void updateSource_StatusChange(object sender, string e)
        {
            this.Dispatcher.Invoke(() => {
                return txtState.Text = e;
            });
        }

        private void updateSource_DownloadProgressChange(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() => {
                return txtState.Text = string.Format(Strings.State_PercentageCompleted, e.ProgressPercentage);
            });
        }

        private void updateSource_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(() => {
                // A missing UserState is treated like an error, since its string form is what
                // StartUpdate receives below.
                if(e.Error != null || e.UserState == null)
                {
                    lblConnectionProblem.Visibility = Visibility.Visible;
                }
                else if(!e.Cancelled)
                {
                    var config = new XTUpdate.XTUpdateConfig(); config.BackupFolderClient = "_backup"; config.WorkFolderClient = "_update";
                    var xtupdate = new XTUpdate.XTUpdateManager { Config = config };
                    xtupdate.StartUpdate(e.UserState.ToString());

                    // The process ends with exit code 42 right after StartUpdate returns, so no
                    // further UI code runs.
                    Environment.Exit(42);
                }
            });
        }
    }
}
