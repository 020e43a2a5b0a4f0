/*
 * Downloads the update installer named by the timer item's UpdateInfo into the updates folder and,
 * unless cancelled, starts it with "silent=true". Process sets the item's title from the version
 * and takes the file name from the URL path. It refuses names not ending in .msi or .exe and
 * deletes any earlier copy. It then blocks on the download while the progress handler copies the
 * percentage into the item. The task's cancellation token ends the wait and cancels the client.
 */
namespace DorviVio.Windows.Sync.Tasks.Service
{
    using System;
    using System.IO;
    using System.Net;

    using DorviVio.Windows.Common;
    using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
    using DorviVio.Windows.FileActivity.Tasks;
    using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
    using DorviVio.Windows.FileActivity.ViewModel.Update;
    using DorviVio.Windows.Sync.Services;
    using DorviVio.Windows.Sync.Timers;

    using GalsaRio.Log;
    using Constants = DorviVio.Windows.Common.Constants;

    /// <summary>
    /// Service for downloading updates
    /// </summary>
    public class DownloadUpdateTask : FileActivityTask
    {
        public DownloadUpdateTask(FileActivityItem item)
            : base(item)
        {
        }

        public DataTimerItem<UpdateInfo> DataItem
        {
            get { return this.Item as DataTimerItem<UpdateInfo>; }
        }

        protected override void Process()
        {
            Logger.SetCurrentThreadName("UpdateDownloader");

            Logger.LogI("UpdateInfo: {0}", this.DataItem.Data);

            var version = this.DataItem.Data.Version;
            this.Item.StorageItem.Title = string.Format(Constants.ProductVersionTemplate, version.ToString(version.Revision > 0 ? 4 : 3));

            var uri = new Uri(this.DataItem.Data.UpdateUrl);

            // handle path parts
            string fileName = "";
            if (uri.AbsolutePath.IndexOf('/') != -1)
            {
                // The name is the text after the last slash, so "/files/setup.msi" gives
                // "setup.msi"; a path ending in '/' gives an empty name, which the extension check
                // below rejects.
                fileName = uri.AbsolutePath.Substring(uri.AbsolutePath.LastIndexOf('/') + 1);
            }
            else if (!string.IsNullOrEmpty(uri.AbsolutePath))
            {
                fileName = uri.AbsolutePath;
            }
            else
            {
                throw new FileActivityException(string.Format("Invalid URL, cannot detect file name - '{0}', aborting !", uri));
            }

            // The check ignores case; an unsupported name is only logged and the method returns
            // without throwing, unlike the exception above.
            if (!fileName.ToLower().EndsWith(".msi") && !fileName.ToLower().EndsWith(".exe"))
            {
                Logger.LogI("Invalid URL, file must be one of : EXE or MSI - '{0}', aborting !", fileName);
                return;
            }

            if (!Directory.Exists(Constants.UpdatesPath))
            {
                Directory.CreateDirectory(Constants.UpdatesPath);
            }

            string downloadPath = Path.Combine(Constants.UpdatesPath, fileName);

            // Removing an earlier copy keeps the existence check after the download from finding a
            // file left by a previous run.
            if (File.Exists(downloadPath))
            {
                File.Delete(downloadPath);
            }

            // download file
            using (WebClient wc = new WebClient())
            {
                wc.DownloadProgressChanged += this.WebClient_DownloadProgressChanged;

                try
                {
                    // Wait blocks until the download ends or throws OperationCanceledException
                    // once the token is cancelled; the transfer itself is stopped by CancelAsync
                    // in the catch.
                    wc.DownloadFileTaskAsync(uri, downloadPath).Wait(this.CancellationToken);
                }
                catch (OperationCanceledException)
                {
                    wc.CancelAsync();
                }
                finally
                {
                    // Detached in finally so the item stops receiving progress updates on both the
                    // completed and the cancelled path.
                    wc.DownloadProgressChanged -= this.WebClient_DownloadProgressChanged;
                }

                if (File.Exists(downloadPath))
                {
                    // A cancelled download may still leave a file on disk; the token check keeps
                    // such a file from being launched.
                    if (!this.CancellationToken.IsCancellationRequested)
                    {
                        this.DataItem.LocalPath = downloadPath;
                        System.Diagnostics.Process.Start(this.DataItem.LocalPath, "silent=true");
                    }
                }
            }
        }

        /// <summary>Updates the item's progress from the download progress.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="T:System.Net.DownloadProgressChangedEventArgs" /> that contains event data.</param>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient raises this during the transfer with a percentage from 0 to 100.
            this.Item.ProgressPercent = e.ProgressPercentage;
        }
    }
}
