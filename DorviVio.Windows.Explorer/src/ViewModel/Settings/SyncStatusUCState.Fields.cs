/*
 * Holds the private state of this partial class: a shared service reference, sync and pause flags,
 * progress and last-sync time, a list of root items with one selection, start and stop
 * availability, and five command slots.
 */
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    public partial class SyncStatusUCState
    {
        private CommonService _commonService;
        private bool IsSyncing2 = false;
        private int SyncProgress = 0;
        private DateTime LastSyncTime2;
        /// <summary>
        /// ObservableCollection raises change events on each add or remove, so bound lists follow
        /// edits without being reassigned.
        /// </summary>
        private ObservableCollection<RootItem> RootItems;

        private RootItem SelectedRootItem;
        private bool IsPaused;
        private bool CanStart;
        private bool CanStop;
        private ICommand StartCommand;
        private ICommand StopCommand;
        private ICommand RefreshCommand;
        private ICommand ClearCommand;
        private ICommand OpenCommand;
    }
}
