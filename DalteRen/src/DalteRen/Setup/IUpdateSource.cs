/*
 * Download source for updates: StartDownload fetches downloadURI into targetFile, and its
 * progress, completion and status text come back through the three events.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace DalteRen.Setup
{
    /// <summary>
    /// source to download updates from
    /// </summary>
    public interface IUpdateSource
    {
        event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChange;

        event EventHandler<AsyncCompletedEventArgs> DownloadCompleted;

        event EventHandler<string> StatusChange;

        void StartDownload(string downloadURI, string targetFile);
    }
}
