/*
 * Downloads a file from a URI to a local path and reports progress, completion and status through
 * events. StartDownload begins an asynchronous WebClient download and passes the target path as
 * the user state. The completion handler writes the received bytes to that path and then raises
 * DownloadCompleted with the WebClient's own arguments. Each On… method raises its event only when
 * a handler is attached.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using DalteRen.Setup;
using CommonStrings;

namespace XTCoreConnector
{
    public class UpdateSourceCore : IUpdateSource
    {

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChange;

        public event EventHandler<AsyncCompletedEventArgs> DownloadCompleted;

        public event EventHandler<string> StatusChange;

        public void OnStatusChange(string status)
        {
            if (StatusChange != null)
            {
                StatusChange(this, status);
            }
        }

        public void OnDownloadCompleted(AsyncCompletedEventArgs args)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted(this, args);
            }
        }

        public void OnDownloadProgressChange(DownloadProgressChangedEventArgs args)
        {
            if (DownloadProgressChange != null)
            {
                DownloadProgressChange(this, args);
            }
        }

        public void StartDownload(string downloadURI, string targetFile)
        {
            // A new WebClient is created per call, and its handlers are attached before the
            // download starts, so no notification can arrive unobserved.
            WebClient wc = new WebClient();

            wc.DownloadDataCompleted += wc_DownloadDataCompleted;
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;

            var uri = new Uri(downloadURI);
            // targetFile travels as the user state and comes back as e.UserState in the completion
            // handler.
            wc.DownloadDataAsync(uri, targetFile);

        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadProgressChange(e);
        }

        private void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // When the download is cancelled or fails, nothing is written, but DownloadCompleted
            // is still raised, so listeners can inspect Cancelled and Error.
            if (!e.Cancelled && e.Error == null)
            {
                var data = e.Result;
                if (data == null)
                {
                    throw new ApplicationException(Strings.Error_UpdateFailed);
                }
                File.WriteAllBytes(e.UserState.ToString(), data);
            }
            OnDownloadCompleted(e);
        }



    }
}
