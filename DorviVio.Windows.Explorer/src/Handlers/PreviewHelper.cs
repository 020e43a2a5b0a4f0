/*
 * Opens completed file activity results in viewer windows on the UI thread through the supplied
 * Dispatcher. Media files go to a media player window resolved from the container with the
 * streaming task, documents to a preview window, and web-edit documents to a web-edit window.
 * Window titles are built from the file name with up to two extensions removed, plus the storage
 * item's version when it has one. The preview and media calls queue the work and return at once,
 * while both RunWebEdit overloads wait for the window so they can return its handle or operation
 * id.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Player.Modules.MediaPlayer;
using DorviVio.Windows.Preview.Modules.PreviewDocument;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.Handlers
{

    public class PreviewHelper
    {
        static string sWebEditString => Application.Current.Resources["StringWebEdit"] as string;
        private ILifetimeScope _resolver;
        private Configuration _configuration;
        private Dispatcher _dispatcher;
        public PreviewHelper(ILifetimeScope resolver,
            Configuration configuration,
            Dispatcher dispatcher)
        {
            _resolver = resolver;
            _configuration = configuration;
            _dispatcher = dispatcher;
        }
        public bool IsMediaPlayerType(string fileName)
        {
            // The media-type decision is taken entirely from the configuration's Debug section.
            return _configuration.Debug.IsMediaPlayerFile(fileName); ;
        }
        public void RunMediaPlayer(FileActivityTask task)
        {
            var taskItem = task.Item;
            var streamingTask = task as IStreamingFileTask;
            // Nothing is opened unless the task's item has Completed status.
            if (taskItem.Status == FileActivity.ViewModel.FileActivity.FileActivityStatus.Completed && task != null)
            {
                _dispatcher.InvokeAsync(() =>
                {
                    // The streaming task is supplied as a typed parameter so the container can
                    // pass it to the window's constructor.
                    var window = _resolver.Resolve<MediaPlayerWindow>(
                        new TypedParameter(typeof(IStreamingFileTask), streamingTask));
                    window.Show();
                });
            }
        }
        public void RunPreview(FileActivityItem item)
        {
            if (item.Status == FileActivity.ViewModel.FileActivity.FileActivityStatus.Completed)
            {
                _dispatcher.InvokeAsync(() =>
                {
                    var preview = item.LocalPath;
                    // When the parameters carry a preview URL, that URL is shown instead of the
                    // local file.
                    if (item.Parameters is PreviewFileParameters previewParams)
                    {
                        preview = previewParams.PreviewUrl;
                    }
                    // Removing the extension twice drops a second extension: "report.docx.tmp"
                    // becomes "report", and with version "3" the title is "report (v3)".
                    var title = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(item.LocalPath));
                    if (!string.IsNullOrEmpty(item.StorageItem?.Version))
                    {
                        title += string.Format(" (v{0})", item.StorageItem.Version);
                    }
                    var window = new PreviewDocumentWindow(preview, title);
                    window.Show();
                });
            }
        }
        public IntPtr? RunWebEdit(string localPath, string version)
        {
            IntPtr? wHandle = default;
            // Invoke blocks until the window is shown, so wHandle is set before it is returned;
            // the handle is read after Show, once the window exists.
            _dispatcher.Invoke(() =>
            {
                var title = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(localPath));
                if (!string.IsNullOrEmpty(version))
                {
                    title += string.Format(" (v{0})", version);
                }
                var window = new WebEditDocumentWindow(localPath, title);
                window.Show();
                wHandle = new WindowInteropHelper(window).Handle;
            });
            return wHandle;
        }
        public Guid? RunWebEdit(FileActivityItem item)
        {
            Guid? operGuid = default;
            _dispatcher.Invoke(() =>
            {
                var title = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(item.LocalPath));
                if (!string.IsNullOrEmpty(item.StorageItem?.Version))
                {
                    title += string.Format(" (v{0})", item.StorageItem?.Version);
                }
                var window = new WebEditDocumentWindow(item.LocalPath, title);
                window.Show();
                // Returns null when the window's DataContext is not a WebEditDocumentViewModel.
                operGuid = (window?.DataContext as WebEditDocumentViewModel)?.OperationGuid;
            });
            return operGuid;
        }
    }
}
