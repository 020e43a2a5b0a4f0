/*
 * Backs a window that sets up change watching for one or more storage items. The constructor casts
 * the passed items, resolves the watch and stop commands from Autofac with itself as the
 * IWaitableViewModel, then starts Initialize on a background task. When exactly one item already
 * has a watch reference, Initialize fetches that watch's settings through the monitor API and
 * keeps a copy in TrackInitInfo. It then builds the action, notification and track-type choices,
 * with folder or file lists picked by the first item, and ticks the fetched values. Any failure in
 * that task is logged and shown through the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autofac;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf.Utils.EnumerationExtension;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using StorageItem = DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem;

namespace DorviVio.Windows.Explorer.ViewModel.FileWatch {
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileWatchWindowState : ICancelableViewModel, IWaitableViewModel {
        /// <summary>
        /// Used only by Initialize to fetch an existing watch.
        /// </summary>
        private readonly IMonitorApi _monitorApi;

        public IView View { get; private set; }

        /// <summary>
        /// Stays null when the constructor gets null, which makes the derived properties below null
        /// or false.
        /// </summary>
        public List<StorageItem> StorageItems { get; set; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public StorageItem StorageItem => StorageItems?.First();

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string WindowHeader => StorageItem?.Title + (StorageItems?.Count > 1 ? @" ..." : "" );

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string WindowHeaderTooltip =>
            String.Join(@", ", StorageItems?.Select(s => s.Title));


        public List<TrackChangesItemUpdateInfo> TrackInfoForDelete { get; set; } = new List<TrackChangesItemUpdateInfo>();

        /// <summary>
        /// Gets one entry per Initialize run that fetches an existing watch, copying its id,
        /// actions, notification type and track type.
        /// </summary>
        public List<TrackChangesItemUpdateInfo> TrackInitInfo { get; set; } = new List<TrackChangesItemUpdateInfo>();


        public bool IsLoading { get; set; }

        /// <summary>
        /// Another name for IsLoading; reading or writing either one changes both.
        /// </summary>
        public bool IsLoadingFiles
        {
            get => IsLoading;
            set => IsLoading = value;
        }

        public bool IsNotLoading => !IsLoading;

        public bool IsWatchButtonEnabled { get; private set; }

        /// <summary>
        /// True as soon as any item already has a watch reference; a null list gives false.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsStopButtonEnabled => StorageItems?.Any(s => s.TrackChangesReferenceId != null ) ?? false ;


        public bool OkTrigger { get; set; }
        public bool CancelTrigger { get; set; }

        public List<EnumerationMember> WatchActions { get; set; }
        public EnumerationExtension NotificationTypes { get; set; }
        public EnumerationExtension TrackTypes { get; set; }

        public ICommand FileWatchCommand { get; private set; }
        public ICommand StopWatchCommand { get; private set; }
        public ICommand CancelDialogCommand { get; private set; }
        public ICommand WatchButtonEnabledCommand { get; private set; }




        private void WatchButtonEnabledCommandExecute(object obj) {
            // The Watch button stays disabled until at least one action is ticked.
            IsWatchButtonEnabled = WatchActions?.Any(a => a.IsChecked) ?? false;
        }

        /// <summary>
        /// Reads existing settings only for a single watched item; otherwise every flag value stays
        /// 0, so nothing is ticked or preselected.
        /// </summary>
        private async Task Initialize() {
            var trackCh2Actions = 0;
            var notificationTypes = 0;
            var trackTypes = 0;
            // The null check comes before the count test, so a null list skips the fetch.
            if  ( this.StorageItem?.TrackChangesReferenceId != null && StorageItems?.Count == 1 )
            {
                IsLoading = true;
                TrackChangesItemInfo trackChangesItemInfo = null;
                try
                {
                    var trackChangesItemResult = 
                        await _monitorApi.GetMonitorItem(StorageItem.TrackChangesReferenceId.Value);
                    trackChangesItemInfo = trackChangesItemResult.Result;
                    // Actions arrive as an array and are merged into one flag mask: for example
                    // actions valued 1 and 4 give 5.
                    for (int i = 0; i < trackChangesItemInfo.Actions.Length; i++) {
                        trackCh2Actions |= (int)trackChangesItemInfo.Actions[i];
                    }
                    notificationTypes = (int)trackChangesItemInfo.NotificationType;
                    trackTypes = (int)trackChangesItemInfo.TrackType;
                    TrackChangesItemUpdateInfo itemInfo = new TrackChangesItemUpdateInfo();
                    itemInfo.TrackChangesItemId = trackChangesItemInfo.TrackChangesItemId;
                    itemInfo.Actions = trackChangesItemInfo.Actions;
                    itemInfo.NotificationType = trackChangesItemInfo.NotificationType;
                    itemInfo.TrackType = trackChangesItemInfo.TrackType;
                    TrackInitInfo.Add(itemInfo);
                }
                finally
                {
                    // Clears the loading state even when the fetch throws; the exception then
                    // reaches the catch in the constructor's task.
                    this.IsLoading = false;
                }
            }
            NotificationTypes = new EnumerationExtension( typeof(TrackChangesNotificationType), notificationTypes );
            // Filled and ticked before it is handed to WatchActions, so the grid that binds it
            // reads the whole list when told of it.
            List<EnumerationMember> watchActions = new List<EnumerationMember>();
            List<EnumerationMember> trackTypeList = new List<EnumerationMember>();
            // Folders and files are offered different action and track-type lists.
            if (StorageItem.IsFolder)
            {
                prepareEnum(WatchesItemEx.sTrackChangesActionDescrFolder, watchActions );
                prepareEnum(WatchesItemEx.sTrackChangesTypeDescrFolder, trackTypeList );
            }
            else
            {
                prepareEnum( WatchesItemEx.sTrackChangesActionDescrFile, watchActions );
                prepareEnum( WatchesItemEx.sTrackChangesTypeDescrFile, trackTypeList );
            }
            // The instance is used only for its effect of setting IsChecked on the members of
            // the list.
            new EnumerationExtension(watchActions).CheckedByFlag(trackCh2Actions);
            WatchActions = watchActions;
            TrackTypes = new EnumerationExtension( trackTypeList, trackTypes );
        }

        /// <summary>
        /// Appends one member per dictionary entry, with the key as Value and the text as
        /// Description.
        /// </summary>
        private void prepareEnum(Dictionary<object, string> keyValuePairs, List<EnumerationMember> enumerationMembers) {
            keyValuePairs.ToList().ForEach(t => {
                enumerationMembers.Add(new EnumerationMember() { Value = t.Key, Description = t.Value });
            });
        }


        /// <summary>
        /// Returns before the settings are loaded; the lists and WatchActions are filled later by
        /// the background task.
        /// </summary>
        public FileWatchWindowState(IView view, IList<object> storageItems,
            IMonitorApi monitorApi, ILifetimeScope resolver ) {

            this._monitorApi = monitorApi;
            this.View = view;
            if (storageItems != null) {
                StorageItems = storageItems.Cast<StorageItem>().ToList();
            }
            
            // Each command is built with this instance as its IWaitableViewModel.
            FileWatchCommand = resolver.Resolve<FileWatchCommand>( new TypedParameter(typeof(IWaitableViewModel), this ) );
            StopWatchCommand = resolver.Resolve<StopWatchCommand>( new TypedParameter(typeof(IWaitableViewModel), this ) );
            // Only raises CancelTrigger; what that does is left to whatever watches the property.
            CancelDialogCommand = new Telerik.Windows.Controls.DelegateCommand(_ => CancelTrigger = true);
            WatchButtonEnabledCommand = new Telerik.Windows.Controls.DelegateCommand(WatchButtonEnabledCommandExecute);
            Task.Run(async () => {
                
                try {
                    await this.Initialize();
                    // Runs after the fetched actions are ticked, so a loaded watch opens with the
                    // button already enabled.
                    WatchButtonEnabledCommandExecute(null);
                }
                catch (Exception ex) {
                    LogManager.GetCurrentClassLogger().Error(ex);
                    View.ShowMessageBox(ex.Message);
                }
            } );
        }

        /// <summary>
        /// Cancel is always allowed, even while loading.
        /// </summary>
        public bool IsCanCancel() {
            return true;
        }


    }
}
