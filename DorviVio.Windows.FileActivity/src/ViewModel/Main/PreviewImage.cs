/*
 * Downloads a thumbnail over HTTP on a background task and exposes it as a WPF BitmapImage built
 * lazily from the downloaded bytes. ShowThumbnail resets the URL, asks for network status through
 * the messenger and, when the network is available, runs LoadThumbnailSource on the subclass's
 * TaskFactory. A 404 response starts a polling loop: every five seconds the subclass's
 * CheckRefreshThumbnailInternal is asked, and the loop repeats while it returns false. All of this
 * work shares one CancellationTokenSource, which CancelCheckRefreshThumbnail cancels and which is
 * replaced once cancellation has been seen, so that later work is not born cancelled.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using GalsaRio.Common.Messages;
using GalsaRio.Log;
using PostSharp.Patterns;
using PostSharp.Patterns.Model;
using PropertyChanged;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    /// <summary>
    /// ThumbnailImage opts out of automatic notification, so its change is raised by hand after a
    /// download.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public abstract class PreviewImage<T>
    {
        #region Properties
        public T StorageItem
        {
            get { return storageItem; }
            private set { storageItem = value; }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public BitmapImage ThumbnailImage
        {
            get
            {
                // Without a URL the getter returns null, even if bytes are still cached.
                if (HasPreview)
                {
                    // The bitmap is built once from the cached bytes; clearing thumbnailImage
                    // forces a rebuild on the next read.
                    if ((thumbnailImage == null) && (thumbnailImageData != null))
                    {
                        try
                        {
                            thumbnailImage = new BitmapImage();
                            thumbnailImage.BeginInit();
                            try
                            {
                                thumbnailImage.StreamSource = new MemoryStream(thumbnailImageData);
                            }
                            finally
                            {
                                // EndInit runs in finally so BeginInit is always paired; a decode
                                // failure reaches the catch, which leaves the bitmap null so a
                                // later read tries again.
                                thumbnailImage.EndInit();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            thumbnailImage = null;
                        }
                    }
                    return thumbnailImage;
                }
                else
                {
                    return null;
                }
            }
        }
        protected abstract TaskFactory TaskFactory { get; }

        protected abstract HttpWebRequest GetWebRequest(string url);

        /// <summary>
        /// Returning true ends polling; false schedules another five-second check.
        /// </summary>
        protected abstract bool CheckRefreshThumbnailInternal();

        protected abstract string GetThumbnailUrl();

        private void LoadThumbnailSource()
        {
            try
            {
                var request = GetWebRequest(ThumbnailUrl);

                try
                {
                    var response = request.GetResponse();

                    try
                    {
                        using (var responseStream = response.GetResponseStream())
                        using (var data = new MemoryStream())
                        {
                            byte[] buffer = new byte[81920];
                            int bytesRead;

                            while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                data.Write(buffer, 0, bytesRead);

                                // Cancellation is checked after each chunk, and a plain Exception
                                // is thrown as a marker that the outer catch recognises by its
                                // exact type.
                                if (cancellationTokenSource.IsCancellationRequested)
                                {
                                    throw new Exception();
                                }
                            }

                            thumbnailImageData = data.ToArray();
                            // Dropping the old bitmap makes the next ThumbnailImage read decode
                            // the new bytes.
                            thumbnailImage = null;
                        }
                        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(ThumbnailImage));
                    }
                    finally
                    {
                        try
                        {
                            response.Close();
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                    try
                    {
                        // The request is aborted on any failure, including the cancellation
                        // marker, and the exception is rethrown to the outer handler.
                        request.Abort();
                    }
                    catch
                    {
                    }
                    throw;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // The exact-type test matches only the cancellation marker and not subclasses such
                // as WebException.
                if (ex.GetType().Equals(typeof(Exception)))
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                    }
                }
                else if (((ex as WebException)?.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 is treated as the thumbnail not being ready yet, so polling starts.
                    RunCheckRefreshThumbnail();
                }
            }
        }

        public string ThumbnailUrl
        {
            get { return thumbnailUrl; }
            set
            {
                // Only a different URL drops the cached bitmap; the downloaded bytes stay until
                // the next download replaces them.
                if (thumbnailUrl != value)
                {
                    thumbnailImage = null;
                }
                thumbnailUrl = value;
            }
        }

        public bool HasPreview => !string.IsNullOrEmpty(ThumbnailUrl);

        public bool IsPreviewLoading
        {
            get { return isPreviewLoading; }
            set { isPreviewLoading = value; }
        }
        #endregion

        #region Methods
        private void RunCheckRefreshThumbnail()
        {
            TaskFactory.StartNew(() => CheckRefreshThumbnail(), cancellationTokenSource.Token).ContinueWith(t =>
            {
                var refreshRunning = t.Result;

                // The loop continues only when the check finished normally and reported that no
                // refresh is running.
                if (!t.IsCanceled && !t.IsFaulted && !refreshRunning)
                {
                    RunCheckRefreshThumbnail();
                }

                if (t.IsCanceled)
                {
                    cancellationTokenSource = new CancellationTokenSource();
                }
            }, cancellationTokenSource.Token);
        }

        public void CancelCheckRefreshThumbnail()
        {
            // Pending downloads or polling are cancelled; reading ThumbnailImage afterwards may
            // still build a bitmap from the cached bytes.
            cancellationTokenSource?.Cancel();

            if (HasPreview)
            {
                var image = ThumbnailImage;

                if (image != null)
                {
                    image.StreamSource = null;
                }
            }
        }

        private bool CheckRefreshThumbnail()
        {
            IsPreviewLoading = true;

            var token = cancellationTokenSource?.Token ?? CancellationToken.None;

            try
            {
                // Cancellation cuts the five-second wait short; Wait reports it as an
                // AggregateException, which is logged and swallowed, and the token test below then
                // skips the subclass check.
                Task.Delay(5000, token).Wait();
            }
            catch (AggregateException aex)
            {
                Logger.Warn("{0}: {1}", aex.GetType(), this);

                foreach (var ex in aex.InnerExceptions)
                {
                    Logger.Warn("{0}: {1}", ex.GetType(), this);
                }
            }
            catch (TaskCanceledException tcex)
            {
                Logger.Warn("{0}: {1}", tcex.GetType(), this);
            }

            var refreshRunning = false;

            if (!token.IsCancellationRequested)
            {
                refreshRunning = CheckRefreshThumbnailInternal();
            }

            return refreshRunning;
        }

        public void ShowThumbnail()
        {
            try
            {
                // Clearing the field first makes the setter always see a change. For example, if
                // the URL is "a" and GetThumbnailUrl returns "a" again, the setter compares null
                // with "a" and clears the cached bitmap.
                thumbnailUrl = null;
                ThumbnailUrl = GetThumbnailUrl();

                var message = new GetNetworkStatusMessage();

                Messenger.Default.Send(message);

                if (message.IsAvailable)
                {
                    // A cancelled source is replaced first; otherwise the new download would be
                    // cancelled before it starts.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                    }
                    TaskFactory.StartNew(LoadThumbnailSource, cancellationTokenSource.Token);
                }

                // This runs right after scheduling, not when the download finishes.
                IsPreviewLoading = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion

        private CancellationTokenSource cancellationTokenSource;
        private T storageItem;
        private byte[] thumbnailImageData;
        private BitmapImage thumbnailImage;
        private string thumbnailUrl;
        private bool isPreviewLoading;

        protected PreviewImage(T storageItem)
        {
            // Created here because ShowThumbnail reads IsCancellationRequested without a null
            // check.
            cancellationTokenSource = new CancellationTokenSource();
            StorageItem = storageItem;
        }
    }
}
