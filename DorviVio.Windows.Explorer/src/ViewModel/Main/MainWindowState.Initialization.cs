/*
 * Wires the main window's view model to the application messenger and reacts to login, backend and
 * notification changes. Initialize first sets whether preview is supported, adds the preview file
 * filter if it is missing and closes preview windows when preview is unsupported, and then
 * subscribes every handler. Unloaded removes the same set of subscriptions, so the two lists must
 * be kept in step. The handlers update the view model's feature flags and counters, or run
 * commands, and they move UI work onto the application dispatcher.
 */
using System.Windows;

using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Config;

using GalsaRio.Common.Messages;

using GalaSoft.MvvmLight.Messaging;

using DorviVio.Windows.Sync.Messages;
using System.Linq;
using System.Collections.Generic;

using PostSharp.Patterns.Model;
using static PostSharp.Patterns.Diagnostics.LogLevel;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Common.Wpf.Messages;
using System.ComponentModel;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.LocalStore.Models;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore.Messaging;
using GongSolutions.Wpf.DragDrop;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        #region Events Handlers

        /// <summary>
        /// Each call here matches one Register call in Initialize, with the same message type,
        /// handler and token. Any subscription added there needs a matching removal here, or the
        /// messenger keeps delivering to this instance after its view is unloaded.
        /// </summary>
        private void Unloaded( object parameter )
        {
            _messenger.Unregister<NetworkStatusChangedMessage>( this, NetworkStatusChangedMessageHandler );
            _messenger.Unregister<FileSyncingMessage>( this, FileSyncingMessageHandler );
            _messenger.Unregister<FolderSyncingMessage>( this, FolderSyncingMessageHandler );
            _messenger.Unregister<UpdateOverlayMessage>( this, UpdateOverlayMessageHandler );
            _messenger.Unregister<UpdateStorageItemMessage>( this, UpdateStorageItemMessageHandler );
            _messenger.Unregister<StoragesChangedMessage>( this, StoragesChangedMessageHandler );
            _messenger.Unregister<UpdateSharedInVisibilityMessage>( this, UpdateSharedInVisibilityMessageHandler );
            _messenger.Unregister<SharedOutItemUpdatedMessage>( this, SharedOutItemUpdatedMessageHandler );
            _messenger.Unregister<FileRequestCreatedMessage>( this, FileRequestCreatedMessageHandler );
            _messenger.Unregister<PolicySettingsUpdatedMessage>( this, PolicySettingsUpdatedMessageHandler );
            // The token has to equal the one given when registering, because the messenger keys
            // this subscription by both the type and DownloadsDbContext.TAG.
            _messenger.Unregister<DbItemMessage<SyncOptions>>( this, DownloadsDbContext.TAG, SyncOptionsChangedMessageHandler );
            _messenger.Unregister<UpdateDriveMessage>( this, UpdateDriveMessageHandler );
            _messenger.Unregister<DebugSettingsChangedMessage>( this, DebugSettingsChangedMessageHandler );
            _messenger.Unregister<RefreshCurrentFolderMessage>( this, RefreshCurrentFolderMessageHandler );
            _messenger.Unregister<LoginFeaturesChangedMessage>( this, LoginFeaturesChangedMessageHandler );
            _messenger.Unregister<ShareLoginResultMessage>( this, ShareLoginResultMessageHandler );
            _messenger.Unregister<BackupMessage>( this, AddToBackupMessageHandler );
            _messenger.Unregister<NotificationsStatusMessage>( this, NotificationsStatusMessageHandler );
            _messenger.Unregister<ApiVersionChangedMessage>( this, ApiVersionChangedMessageHandler );
        }

        private void ApiVersionChangedMessageHandler( ApiVersionChangedMessage message )
        {
            // Messages where the backend did not change are ignored, so an API version update
            // alone leaves the window as it is.
            if ( message.IsBackendChanged )
            {
                // Invoke blocks the sending thread until the user dismisses the message box and
                // the windows have been swapped. The new main window is opened before the current
                // one is closed.
                Application.Current?.Dispatcher?.Invoke( () =>
                {
                    MessageBoxEs.Show( "Backend version changed, window will re-opened!" );
                    NewMainWindowCommand.Execute( null );
                    new CloseWindowCommand().Execute( View.Window );
                } );
            }
        }
        private void NotificationsStatusMessageHandler( NotificationsStatusMessage message )
        {
            if (message != null)
            {
                // A null message is ignored and the previous count is kept. Otherwise the count is
                // copied as sent, with no summing across messages.
                NotificationsCount = message.Count;
            }
        }

        private void AddToBackupMessageHandler( BackupMessage message )
        {
            // Only a request to add is acted on here (the shell extension sends its paths with the
            // default action); AddToBackup, sent once folders were added, and the other actions
            // are dropped.
            if ( message.BackupAction == BackupAction.Default )
            {
                // Paths are passed unchanged to the command, which decides what to do when the
                // list is empty or holds duplicates.
                AddToBackupCommand.Execute( message.Paths );
            }
        }

        private void Clipboard_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Clipboard changes are forwarded as a change to IsCanPaste, so bindings that depend
            // on paste being available re-query it.
            NotifyPropertyChangedServices.SignalPropertyChanged( this, "IsCanPaste" );
        }

        public async void Initialize()
        {
            // The same version check runs again in LoginFeaturesChangedMessageHandler, so the flag
            // follows the server that is connected after a login.
            IsPreviewSupported = SoapManager.Instance.IsVersion_8_1_0_1500();

            List<DefaultFileFilter> fileFilters = UserSettings.SettingsFileFiltersEx.FileFilters;

            // The Any check on the path keeps the preview category from being added a second time
            // on later starts, since the list is saved.
            if ( IsPreviewSupported
                && !fileFilters.Any( p => p.Path == DefaultFileFilter.FILTER_CATEGORY_PREVIEW ) )
            {
                fileFilters.Add( DefaultFileFilter.CreatePreview() );
                // The filter list is written back to the settings file only when a filter was
                // added, so a start without changes does not rewrite it.
                UserSettings.SettingsFileFiltersEx.SaveToFile( UserSettings.FileFiltersFile );
            }

            // Close preview and ime if preview disable to prevent modifying
            if ( !IsPreviewSupported )
            {
                // Runs only when preview is unsupported. It closes windows that an earlier session
                // may have left open.
                ClosePreviewIfOpenedCommand.Execute( null );
            }

            // Subscriptions are made after the preview setup above. A second call to Initialize
            // would register the same handlers again, and only Unloaded removes them.
            _messenger.Register<NetworkStatusChangedMessage>( this, NetworkStatusChangedMessageHandler );

            _messenger.Register<FileSyncingMessage>( this, FileSyncingMessageHandler );
            _messenger.Register<FolderSyncingMessage>( this, FolderSyncingMessageHandler );
            _messenger.Register<UpdateOverlayMessage>( this, UpdateOverlayMessageHandler );
            _messenger.Register<UpdateStorageItemMessage>( this, UpdateStorageItemMessageHandler );
            _messenger.Register<StoragesChangedMessage>( this, StoragesChangedMessageHandler );
            _messenger.Register<UpdateSharedInVisibilityMessage>( this, UpdateSharedInVisibilityMessageHandler );
            _messenger.Register<SharedOutItemUpdatedMessage>( this, SharedOutItemUpdatedMessageHandler );
            _messenger.Register<FileRequestCreatedMessage>( this, FileRequestCreatedMessageHandler );
            _messenger.Register<PolicySettingsUpdatedMessage>( this, PolicySettingsUpdatedMessageHandler );
            _messenger.Register<DbItemMessage<SyncOptions>>( this, DownloadsDbContext.TAG, SyncOptionsChangedMessageHandler );
            _messenger.Register<UpdateDriveMessage>( this, UpdateDriveMessageHandler );
            _messenger.Register<DebugSettingsChangedMessage>( this, DebugSettingsChangedMessageHandler );
            _messenger.Register<RefreshCurrentFolderMessage>( this, RefreshCurrentFolderMessageHandler );
            _messenger.Register<LoginFeaturesChangedMessage>( this, LoginFeaturesChangedMessageHandler );
            _messenger.Register<ShareLoginResultMessage>( this, ShareLoginResultMessageHandler );
            _messenger.Register<BackupMessage>( this, AddToBackupMessageHandler );
            _messenger.Register<NotificationsStatusMessage>( this, NotificationsStatusMessageHandler );
            _messenger.Register<ApiVersionChangedMessage>( this, ApiVersionChangedMessageHandler );
        }

        /// <summary>
        /// Closes the open preview and web-edit windows (WebEditDocumentWindow is a
        /// PreviewDocumentWindow), so nothing stays open for editing once preview is not supported.
        /// Initialize runs it off the UI thread, so the windows are reached on the dispatcher.
        /// </summary>
        private void ClosePreviewIfOpened()
        {
            Application.Current?.Dispatcher?.InvokeAsync( () =>
            {
                // ToList takes a fixed list of the matching windows before any of them is closed.
                // When Application.Current is null, the fallback empty list means nothing is
                // closed.
                foreach (var window in Application.Current?.Windows.OfType<DorviVio.Windows.Preview.Modules.PreviewDocument.PreviewDocumentWindow>().ToList() ?? new List<DorviVio.Windows.Preview.Modules.PreviewDocument.PreviewDocumentWindow>())
                {
                    window.Close();
                }
            } );
        }

        private void LoginFeaturesChangedMessageHandler( LoginFeaturesChangedMessage message )
        {
            // The preview flag is read from the server version, not from LoginFeatures, unlike the
            // flags that follow.
            this.IsPreviewSupported = SoapManager.Instance.IsVersion_8_1_0_1500();

            this.IsSupportTrackChanges = message.LoginFeatures.IsSupportTrackChanges;
            this.IsSupportShareApproveWorkflow = message.LoginFeatures.IsSupportWorkflows;
            this.IsSupportFRonCommonDrive = message.LoginFeatures.IsSupportFRonCommonDrives;
            this.IsAllowWebEditSupported = message.LoginFeatures.IsSupportWebEdit;
            this.IsSupportBackups = message.LoginFeatures.IsSupportBackups;
            this.IsSupportCheckedOutQuickAccess = message.LoginFeatures.IsSupportCheckedOutQuickAccess;
            this.IsSupportUniversalSearch = message.LoginFeatures.IsSupportUniversalSearch;
            // The all-drives search mode is shown only when the login supports universal search.
            // It is hidden again when a later login message turns that support off.
            this.GetSearchModeItem( SearchMode.SearchAllDrives ).IsVisible = IsSupportUniversalSearch;
            this.IsSupportFavourites = message.LoginFeatures.IsSupportFavourites;

            // InvokeAsync queues the quick access refresh on the dispatcher without waiting for
            // it. The flags set above are already in place when RefreshQuickAccess runs.
            Application.Current?.Dispatcher?.InvokeAsync(RefreshQuickAccess);
        }

        private void ShareLoginResultMessageHandler( ShareLoginResultMessage message )
        {
        }

        #endregion
    }
}
