/*
 * Runs the WPF application: startup is handed to an init handler, and once that handler reports
 * the app has started, the code resolves the long-lived handlers from its Autofac container,
 * subscribes to messenger messages and may open the first main window. Everything that resolves
 * services, including GetService and every message handler, reads the container through
 * initHandler, so it assumes OnStartup has already run. Work that needs a view goes through
 * DispatchToMainWindow. It runs on the dispatcher thread, looks for an open main window (creating
 * one only when asked) and hands the result, possibly null, to a callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Autofac;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Commands.App;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Utils;
using GalsaRio.Common.Wpf;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer;

public partial class App : IApplication, IApplicationSettings, IServicesProvider
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Created in OnStartup; until then it is null, so the forwarding properties below return null,
    /// or false for IsInitialized.
    /// </summary>
    private ApplicationInitHandler initHandler;

    public static App Instance => Current as App;

    /// <summary>
    /// Reads the container through the init handler on every access, so it is null before
    /// OnStartup.
    /// </summary>
    private IContainer container => initHandler?.Container;

    /// <summary>
    ///     Limit of files count retrieving in one request
    /// </summary>
    public int FilesCountLimit => DorviVio.Windows.Explorer.Properties.Settings.Default.FileCountLimit;
        
    public ulong MinFreeSpace => Explorer.Properties.Settings.Default.MinFreeSpace;

    public int LastXSecondsDeviation => DorviVio.Windows.Explorer.Properties.Settings.Default.LastXSecondsDeviation;

    public string ExecutableFullPath => Assembly.GetExecutingAssembly().Location;

    public FileActivityHandler FileActivityHandler { get; private set; }

    public NotificationsHandler NotificationsHandler { get; private set; }

    public OpenedFilesHandler OpenedFilesHandler { get; private set; }

    public string InstanceName => initHandler?.InstanceName;

    public string InstanceTitle => initHandler?.InstanceTitle;

    /// <summary>
    /// Comparing with true turns a missing handler (null) into false.
    /// </summary>
    public bool IsInitialized => initHandler?.IsInitialized == true;

    #region Life cycle
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        initHandler = new ApplicationInitHandler(this);
        initHandler.InitTheme();
        // Subscribing before StartUp means the started callback is attached even if StartUp raises
        // the event before it returns.
        initHandler.ApplicationStarted += InitHandler_ApplicationStarted;
        initHandler.StartUp(e.Args);
    }

    private void InitHandler_ApplicationStarted(bool isHide, string urlToOpen)
    {
        // Invoke moves the setup onto the UI thread, whichever thread raised the event, and blocks
        // that thread until setup finishes.
        Dispatcher.Invoke(() =>
        {
            OpenedFilesHandler = container.Resolve<OpenedFilesHandler>();
            NotificationsHandler = container.Resolve<NotificationsHandler>();
            FileActivityHandler = container.Resolve<FileActivityHandler>();
            container.Resolve<FileActivityWindow>();

            var messenger = container.Resolve<IMessenger>();
            // Handlers are registered with this App as the recipient, on the messenger from the
            // container.
            messenger.Register<SingleInstancePopupMessage>(this, SingleInstancePopupMessageHandler);
            messenger.Register<ShareFileMessage>(this, ShareFileMessageHandler);
            messenger.Register<CheckInFileMessage>(this, CheckInFileMessageHandler);
            messenger.Register<ShowFileVersionsMessage>(this, ShowFileVersionsMessageHandler);
            messenger.Register<FileSyncingMessage>(this, FileSyncingMessageHandler);
            messenger.Register<FolderSyncingMessage>(this, FolderSyncingMessageHandler);
            messenger.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
            messenger.Register<ShowTempFilesWindowMessage>(this, ShowTempFilesWindowMessageHandler);

            var commonSettings = container.Resolve<CommonSettings>();
            // A window opens unless the app was started hidden, and the IsShowMainWindow setting
            // overrides the hide flag. For example, isHide=true with IsShowMainWindow=false opens
            // no window.
            if (!isHide || commonSettings.IsShowMainWindow)
            {
                // urlToOpen is given to the controller as its string constructor argument.
                var contoller = container.Resolve<MainWindowController>(new TypedParameter(typeof(string), urlToOpen));
                contoller.CreateWindow();
                contoller.ShowWindow();
            }
        });
    }

    protected override void OnExit(ExitEventArgs e)
    {
        initHandler?.Shutdown();
        base.OnExit(e);
    }
    #endregion

    #region Message receivers
    private void ShowFileVersionsMessageHandler(ShowFileVersionsMessage message)
    {
        var url = message.FileUrl;
        // The file name is the text after the last separator. For "a/b/c.txt" with "/" the index
        // is 3 and the name is "c.txt". "a/b/" (index = Length-1) or a URL with no separator gives
        // null, and nothing is shown.
        var index = url.LastIndexOf(message.Storage.PathSeparator);
        var fileName = index != -1 && index < url.Length - 1 ? url.Substring(index+ 1) : null;
        
        if (!string.IsNullOrEmpty(fileName))
        {
            IView view = null;
            // DispatchToView runs synchronously through Dispatcher.Invoke, so view is set before
            // the next line. It stays null when no main window is open, because no window is
            // created here.
            DispatchToView(v => view = v);
                
            var command = container.Resolve<ShowVersionsCommand>(new TypedParameter(typeof(IView), view));
            command.Execute(new List<object>(new StorageItem[]
                { new StorageItem(fileName) { FileUrl = url } }));
        }
    }
    
    private void CheckInFileMessageHandler(CheckInFileMessage message)
    {
        var url = message.FileUrl;
        // Extracts the file name the same way as the versions handler; a trailing separator or no
        // separator skips the check-in window.
        var index = url.LastIndexOf(message.Storage.PathSeparator);
        var fileName = index != -1 && index < url.Length - 1 ? url.Substring(index+ 1) : null;
        
        if (!string.IsNullOrEmpty(fileName))
        {
            IView view = null;
            DispatchToView(v => view = v);
                
            var command = container.Resolve<ShowCheckInFileWindowCommand>(new TypedParameter(typeof(IView), view));
            command.Execute(new List<object>(new StorageItem[]
                { new StorageItem(fileName) { FileUrl = url } }));
        }
    }

    private void ShareFileMessageHandler(ShareFileMessage message)
    {
        // Only entries that the downloads database knows by URL become items. Unknown URLs are
        // dropped, so the command may receive fewer items than requested, or none.
        var files = message.FilesToShare;
        var filesDb = container.Resolve<IDbContextHelper>().DownloadsDb();
        var itemsToShare = new List<object>();
            
        for (var i = 0; i < files.Count; i++)
        {
            var shares = files[i];
            var downloadedFile = filesDb.FindOneFileByUrl(shares.DocumentUrl);
            StorageItem item = null;
            if (downloadedFile != null)
            {
                // Whether the item is a folder or a file comes from the database record. Modified
                // time and size come from the message.
                if (downloadedFile.IsFolder)
                {
                    item = new FolderItem(downloadedFile.FileName)
                    {
                        FileUrl = shares.DocumentUrl,
                        Modified = DateTimeUtil.DateTimeFromUnixTimestamp(shares.LastModifiedUnixTime),
                        Size = shares.FileSize
                    };
                }
                else
                {
                    item = new FileItem(downloadedFile.FileName)
                    {
                        FileUrl = shares.DocumentUrl,
                        Modified = DateTimeUtil.DateTimeFromUnixTimestamp(shares.LastModifiedUnixTime),
                        Size = shares.FileSize
                    };
                }
            }

            if (item != null)
            {
                itemsToShare.Add(item);
            }
        }

        // The command is built directly instead of being resolved, with a null view and
        // IsDontSetOwner set. ExecuteAsync is not awaited, so this handler returns while sharing
        // is still in progress.
        var command = new EditShareCommand(container, this, null, CreateShareWindowMode.Create)
        {
            IsDontSetOwner = true
        };
        command.ExecuteAsync(itemsToShare);
    }
        
    private void SingleInstancePopupMessageHandler(SingleInstancePopupMessage message)
    {
        var command = container.Resolve<NewMainWindowCommand>();
        // With ShowExisting set, a request from a second instance reuses an existing window for
        // the given path.
        command.ShowExisting = true;
        command.Execute(message.Path);
    }

    private void FolderSyncingMessageHandler(FolderSyncingMessage message)
    {
        // Any folder sync event clears the overlay cache, but file sync events clear it only when
        // they reach End.
        Messenger.Default.Send(new ClearOverlayCacheMessage());
    }
        
    private void FileSyncingMessageHandler(FileSyncingMessage message)
    {
        if (message.SyncingStatus == SyncingStatus.End)
        {
            Messenger.Default.Send(new ClearOverlayCacheMessage());
        }
    }

    private void ShowTempFilesWindowMessageHandler(ShowTempFilesWindowMessage msg)
    {
        // InvokeAsync queues the dialog and returns at once, so the modal ShowDialog blocks only
        // inside the dispatcher callback, not the sender.
        Dispatcher.InvokeAsync(() =>
        {
            var window = new TempFilesWindow(msg.PartialUploadFileInfos, msg.StorageName)
            {
                Owner = FindMainWindow(),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.ShowDialog();
        });
    }

    private void ShareLoginResultMessageHandler(ShareLoginResultMessage message)
    {
        var soapManager = container.Resolve<SoapManager>();
        
        // The other-device login branch is skipped on the first connection. When it does run, the
        // message is shown only if a main window exists, but the exit command runs either way.
        if (message.IsUserLoggedInFromAnotherDevice && !soapManager.IsFirstConnect)
        {
            DispatchToMainWindow(false, null, view =>
            {
                if (view != null)
                {
                    (view as Window).BringToUser();
                    view.ShowMessageBox(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringErrorLoggedInFromAnotherDevice,
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                
                var command = container.Resolve<ExitCommand>();
                command.Execute(null);
            });
        }
        else if (message.IsTlsProtocolError)
        {
            DispatchToMainWindow(false, null, mainWindow =>
            {
                // The null-conditional skips the TLS message when no main window is open.
                mainWindow?.ShowMessageBox(LocaleStrings.Instance.TlsProtocolError,
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            });
        }
        
        // Both refresh tasks are queued after every login result. In the other-device branch this
        // happens after the synchronous dispatch that already ran the exit command.
        FileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(RefreshSharedStoragesTask)));
        FileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(ReloadSharedInCountTask)));
    }
    #endregion

    #region Find MainWindow
    /// <summary>
    /// The three overloads differ only in whether a window may be created and which item it should
    /// be opened for.
    /// </summary>
    public void DispatchToView(Action<IView> action)
    {
        DispatchToMainWindow(false, null, action);
    }

    public void DispatchToView(bool isCreateWindow, Action<IView> action)
    {
        DispatchToMainWindow(isCreateWindow, null, action);
    }

    public void DispatchToView(bool isCreateWindow, StorageItem storageItem, Action<IView> action)
    {
        DispatchToMainWindow(isCreateWindow, storageItem, action);
    }

    /// <summary>
    /// Exceptions from finding or creating the window, or from the action, are logged and not
    /// rethrown, so callers cannot tell that the action failed.
    /// </summary>
    private void DispatchToMainWindow(bool isCreateWindow, StorageItem storageItem, Action<IView> action)
    {
        Current.Dispatcher.Invoke(() =>
        {
            try
            {
                var mainWindow = FindMainWindow(isCreateWindow, true, storageItem);

                Logger.Debug($"MainWindow - {mainWindow}");
                // The action receives null when no window was found and creation was not
                // requested.
                action?.Invoke(mainWindow);
                Logger.Debug("Action finished");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        });
    }

    /// <summary>
    /// With isAnyWindow true (the default, and what DispatchToMainWindow passes), the first window
    /// whose DataContext is a MainWindowState is returned and the folder match is never reached.
    /// With it false, a window matches when its current folder's RelativePath equals the item's
    /// parent path, with "" standing for a missing parent.
    /// </summary>
    private MainWindow FindMainWindow(bool isCreateWindow = false, bool isAnyWindow = true, StorageItem storageItem = null)
    {
        MainWindow mainWindow = null;
        foreach (var window in Application.Current.Windows)
        {
            var viewModel = (window as Window)?.DataContext as MainWindowState;
            if (isAnyWindow && viewModel != null)
            {
                mainWindow = window as MainWindow;
                break;
            }

            if (storageItem != null && viewModel != null)
            {
                // A null CurrentFolder yields null, which "== true" treats as no match.
                var isSameFolder = viewModel.CurrentFolder?.RelativePath
                    .Equals(storageItem.Parent?.RelativePath ?? "") == true;
                if (isSameFolder)
                {
                    mainWindow = window as MainWindow;
                    break;
                }
            }
        }

        if (mainWindow == null && isCreateWindow)
        {
            // The new window opens on the item's parent folder, or with a null folder when there
            // is no item or parent.
            var controller = container.Resolve<MainWindowController>(
                new TypedParameter(typeof(FolderItem), storageItem?.Parent));
            mainWindow = controller.CreateWindow() as MainWindow;
            controller.ShowWindow();
        }
        
        return mainWindow;
    }
    #endregion

    public T GetService<T>()
    {
        // Resolves through the container that the init handler supplies.
        return this.container.Resolve<T>();
    }

    /// <summary>
    /// Forwards the FileActivity interface's lookup to Application.FindResource, which throws when
    /// the key is not found.
    /// </summary>
    object DorviVio.Windows.FileActivity.Interfaces.IApplication.FindResource(object resourceKey)
    {
        return FindResource(resourceKey);
    }
}
