/*
 * Defines shared updater vocabulary: ordered update stages ending in success or error, three trace
 * severities, and signatures for download progress and error callbacks.
 */
using System;
namespace Melrovik.Client.AutoUpdater
{
    public enum UpdateStatus
    {
        BeginCheck,
        Connecting,
        Connected,
        CheckCompleted,
        Downloading,
        DownloadCompleted,
        Installing,
        Sucess,
        Error
    }
    public enum TraceLevel
    {
        Info,
        Warn,
        Error
    }
    public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
    /// <summary>
    /// Adds nothing beyond EventArgs, so progress handlers get no extra data.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
    }
    public delegate void DownloadErrorHandler(object sender, System.Exception ex);
}
