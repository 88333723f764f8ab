/*
 * Implements the update source used by the setup code by fetching the update package over the
 * service connection. It writes the bytes to a local file. Progress is reported through
 * StatusChange, and the outcome through DownloadCompleted, whether it succeeded or failed.
 */
using System;
using DalteRen.Setup;
using XTWcfServer.Interfaces;
using XTWCFConnector;

namespace XTWCFConnector
{
    public class UpdateSourceWcf : IUpdateSource
    {
        public event EventHandler<System.Net.DownloadProgressChangedEventArgs> DownloadProgressChange;
        public event EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DownloadCompleted;
        public event EventHandler<string> StatusChange;

        /// <summary>
        /// Raises StatusChange only when a handler is subscribed.
        /// </summary>
        public void OnStatusChange(string status)
        {
            if (StatusChange != null)
                StatusChange(this, status);
        }

        public void OnDownloadCompleted(System.ComponentModel.AsyncCompletedEventArgs args)
        {
            if (DownloadCompleted != null)
                DownloadCompleted(this, args);
        }

        /// <summary>
        /// Works synchronously: the bytes come from WFCClient.GetUpdateFile on a fresh client and
        /// are written to targetFile. Any exception, including the one thrown for a null buffer, is
        /// caught. The outcome is reported as AsyncCompletedEventArgs whose Error is null on
        /// success or the exception on failure, with Cancelled false and targetFile as the user
        /// state.
        /// </summary>
        public void StartDownload(string downloadURI, string targetFile)
        {
            try
            {
                WFCClient client = new WFCClient();
                OnStatusChange(CommonStrings.Strings.Phrase_DownloadingUpdate);
                byte[] buffer = client.GetUpdateFile();
                // A null reply is turned into an exception, so it follows the same failure path as
                // a transport error.
                if (buffer == null)
                    throw new ApplicationException(CommonStrings.Strings.Error_UpdateFailed);
                System.IO.File.WriteAllBytes(targetFile, buffer);
                System.ComponentModel.AsyncCompletedEventArgs e = new System.ComponentModel.AsyncCompletedEventArgs(null, false, targetFile);
                OnDownloadCompleted(e);
            }
            catch (Exception ex)
            {
                System.ComponentModel.AsyncCompletedEventArgs e = new System.ComponentModel.AsyncCompletedEventArgs(ex, false, targetFile);
                OnDownloadCompleted(e);
            }
        }
    }
}
