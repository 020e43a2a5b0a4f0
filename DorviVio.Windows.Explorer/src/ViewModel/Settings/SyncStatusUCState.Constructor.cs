/*
 * Builds the sync-status settings view model: it stores the injected services, resolves the main
 * sync timer from the container, creates the five button commands, subscribes six handlers to
 * messenger messages, and then calls Initialize.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autofac;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class SyncStatusUCState : INotifyPropertyChanged
    {
        public SyncStatusUCState(IView view, ILifetimeScope container, IMessenger messenger, IDbContextHelper dbContextHelper, IFileActivityHandler fileActivityHandler, StorageListHandler storageListHandler, CommonService commonService)
        {
            _view = view;
            _dbContextHelper = dbContextHelper;
            _fileActivityHandler = fileActivityHandler;
            _storageListHandler = storageListHandler;
            _commonService = commonService;
            // The timer is looked up by the name "MainSyncTimer" in the Autofac scope, so this
            // throws if no component is registered under that name.
            _syncTimer = container.ResolveNamed<ITimer>("MainSyncTimer");


            // An ObservableCollection raises change notifications, so a bound list updates as
            // roots are added or removed.
            StoragesList = new ObservableCollection<RootItem>();

            CancelCommand = new DelegateCommand(Cancel);
            SaveCommand = new DelegateCommand(Save);
            StartSyncCommand = new DelegateCommand(StartSync);
            FullSyncCommand = new DelegateCommand(FullSync);
            StopSyncCommand = new DelegateCommand(StopSync);

            // The subscriptions come before Initialize, so any of these messages sent while
            // Initialize runs already reach their handlers.
            messenger.Register<RemoveFromSyncMessage>(this, RemoveFromSyncMessageHandler);
            messenger.Register<AddToSyncMessage>(this, AddToSyncMessageHandler);
            messenger.Register<SyncStatusMessage>(this, SyncStatusMessageHandler);
            messenger.Register<SyncNowMessage>(this, SyncNowMessageHandler);
            messenger.Register<FolderSyncingMessage>(this, FolderSyncingMessageHandler);
            messenger.Register<GetOverlayStatusMessage>(this, GetOverlayStatusMessageHandler);

            // Initialize runs last, once every field, command and subscription is set.
            Initialize();
        }
    }
}
