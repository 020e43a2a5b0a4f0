/*
 * Opens a stored file through a web-edit helper instead of a local application, and tracks the
 * single window handle the helper returns. RunAssociateAppAndCatchWindow passes the local path and
 * the item's version to the helper, records the handle, and registers a handler for that window's
 * destruction. File-created and window-rename events are ignored. On completion the item's
 * checkout state is cleared before the base completion runs.
 */
using Autofac;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Tasks.Models;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Services;


namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    public class WebEditOpenTask : FileOpenTask
    {
        private PreviewHelper _webEditHelper;

        /// <summary>
        /// Holds at most one tracked window: the setter clears the options dictionary before adding
        /// under the new handle, and the getter returns the first value, or null when the
        /// dictionary is empty.
        /// </summary>
        private OpenedFileWindowOptions FileWindowOption
        {
            get => FileWindowOptions.Values.FirstOrDefault();

            set
            {
                FileWindowOptions.Clear();
                FileWindowOptions.Add(value.Handle, value);
            }
        }

        public WebEditOpenTask(
            StorageItem storageItem,
            string localPath,
            FileActivityItemParameters parameters,
            IApplication application,
            IFileActivityHandler fileActivityHandler,
            IOpenedFilesHandler openedFilesHandler,
            IDbContextHelper dbContextHelper,
            CommonService commonService,
            SyncCommonService syncCommonService,
            ShellHookWindowHandler shellHookWindowHandler,
            WinEventHookHandler winEventHookHandler,
            PreviewHelper webEditHelper,
            IMessenger messenger,
            ILifetimeScope resolver) : base(
            storageItem,
            localPath,
            parameters,
            application,
            fileActivityHandler,
            openedFilesHandler,
            dbContextHelper,
            commonService,
            syncCommonService,
            shellHookWindowHandler,
            winEventHookHandler,
            messenger,
            resolver)
        {
            _webEditHelper = webEditHelper;
        }

        /// <summary>
        /// Only the handle is known here, so the process id stays default and the name-regex type
        /// is Unknown. The destroyed handler is added after the property is set, because it reads
        /// the handle back from it.
        /// </summary>
        private void InitWindowOpenDocument(IntPtr hWnd)
        {
            FileWindowOption = new OpenedFileWindowOptions
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                ProcessId = default
            };

            AddWindowDestroyedHandler(FileWindowOption.Handle);
        }

        protected override async Task RunAssociateAppAndCatchWindow()
        {
            var windowHandle = _webEditHelper.RunWebEdit(LocalPath, StorageItem?.Version);
            // A null handle from the helper leaves no window tracked.
            if (windowHandle != null)
            {
                InitWindowOpenDocument(windowHandle.Value);
            }
        }

        /// <summary>
        /// Created-file notifications take no action in this task.
        /// </summary>
        protected override void FileCreatedMessageHandler(FileCreatedMessage message)
        { return; }

        /// <summary>
        /// Always returns false, so renamed windows are never accepted as this document.
        /// </summary>
        protected override async Task<bool> DocumentWindowRenamed(IntPtr hWnd, OpenedFileWindowOptions windowOptions,
            string fwFullName)
        { return false; }

        /// <summary>
        /// Always reports true, so no local application check happens.
        /// </summary>
        public override bool CheckApplicationInstalled()
        {
            return true;
        }

        protected override void InvokeCompleted()
        {
            // The update callback clears the checkout user, the lock flag and the overlay icon,
            // with IsNeedRefresh set to false.
            _messenger.Send(new UpdateStorageItemMessage(StorageItem, item =>
            {
                item.CheckOutBy = null;
                item.CheckedOutLock = false;
                item.UpdateOverlayIcon(false);
            })
            {
                IsNeedRefresh = false
            });
            base.InvokeCompleted();
        }
    }
}
