/*
 * Keeps the state behind the file activity window: the transfer queues, the notifications, and the
 * commands bound to them. The constructor builds the commands and subscribes to the file activity
 * and notification handlers, so the window follows both from the moment it exists. Scrolling a
 * grid loads further pages from the shared queue into that grid's collection. Per-grid minimum
 * counts and a set of backing collections are shared between the scroll, export and getter code.
 * Counts of notifications and failed transfers are sent to the main window through the messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Wpf.Messages;
using Autofac;
using DorviVio.Windows.Explorer.Commands.FileActivity;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common;
using PostSharp.Patterns.Model;
using GalsaRio.Log;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using GalsaRio.PostSharp.Aspects;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    public partial class FileActivityWindowState : ICancelableViewModel, IWaitableViewModel
    {

        #region Private Attributes
        private bool _isErrorsVisible = false;

        private bool IsSyncActive = false;

        private bool IsBusy = false;

        private bool IsLoading = false;

        private int _tabIndex = -1;

        #region Commands
        /// <summary>
        /// Backing fields for the getter and setter pairs below. CancelCommand and RetryCommand are
        /// filled by the constructor, and the rest stay null until their setter runs.
        /// </summary>
        private ICommand ExportSyncCommand2 = null;
        private ICommand ExportAllCommand2 = null;
        private ICommand ScrollChangedCommand2 = null;
        private ICommand CancelCommand = null;
        private ICommand ClearCompletedCommand = null;
        private ICommand OpenFolderCommand = null;
        private ICommand RetryCommand = null;
        private ICommand RemoveCommand = null;
        private ICommand PauseCommand = null;
        private ICommand ResumeCommand = null;
        private ICommand ShowDetailsCommand = null;
        private ICommand CopyPathCommand = null;
        #endregion Commands

        #region Views
        /// <summary>
        /// internal field to keep the value of the view being displayed
        /// </summary>
        private IView ActiveView = null;
        #endregion Views
        #endregion Private Attributes

        #region MessageHandlers
        /// <summary>
        /// Only settings whose command model is flagged for the PC reach the shell settings
        /// service. A message with a null model fails the "== true" test through the
        /// null-conditional, so it is ignored rather than throwing.
        /// </summary>
        [AsyncVoidMethod]
        private async void PolicySettingsUpdatedMessageHandler(PolicySettingsUpdatedMessage message)
        {
            if (message.CommandRegistryModel?.IsCommandForPC == true)
            {
                ShellSettingService.AddPolicySetting(message.CommandRegistryModel);
            }
        }
        #endregion MessageHandlers       

        /// <summary>
        /// Cancelling is allowed unconditionally; no state is consulted.
        /// </summary>
        public bool IsCanCancel()
        {
            return true;
        }

        #region Private Methods
        /// <summary>
        /// Closes the export drop-down before exporting so it does not stay open over the export.
        /// The three export commands differ only in the argument they pass to ExportCommand: true
        /// here, false for ExportMyCommand, and null for ExportAll.
        /// </summary>
        private void ExportSync(object parameter)
        {
            IsExportAllDropDownOpen = false;
            new ExportCommand(this).Execute(true);
        }


        private void ExportAll(object parameter)
        {
            var itemList = new List<FileActivityItem>(MyQueue);
            itemList.AddRange(AllQueue);

            new ExportCommand(this).Execute(null);
        }

        private void ScrollChanged(object parameter)
        {
            // Only vertical scrolls of a DataGrid are handled; horizontal scrolling and other
            // sources fall through untouched.
            if (parameter is ScrollChangedEventArgs
                && (parameter as ScrollChangedEventArgs).Source is DataGrid dataGrid
                && (parameter as ScrollChangedEventArgs).VerticalChange != 0)
            {
                // The grid's ItemsSource must be an ObservableCollection of FileActivityItem,
                // because items are appended to it directly below.
                var collection = dataGrid.ItemsSource as ObservableCollection<FileActivityItem>;
                var args = parameter as ScrollChangedEventArgs;
                // The grid's kind (sync or not) is read from its first row; an empty grid counts
                // as not sync.
                bool isSync = collection.Count > 0 ? collection[0].IsSyncAction : false;
                // Rounds the visible bottom edge down to a whole page and asks for two more pages.
                // For example, an offset of 120 and a viewport of 30 give floor(150 / 50) = 3,
                // then (3 + 2) * 50 = 250 rows.
                int minCount = (int)(Math.Floor((args.VerticalOffset + args.ViewportHeight) / PAGE_SIZE) + 2) * PAGE_SIZE;
                // Records the wanted row count separately for the sync grid and the other grid, so
                // each keeps its own paging depth.
                if (isSync)
                {
                    SyncMinCount = minCount;
                }
                else
                {
                    MyMinCount = minCount;
                }

                // Loads more only while scrolling down; scrolling up never grows the collection.
                if (args.VerticalChange > 0 && collection.Count < minCount)
                {
                    // Filters the shared queue down to items of the same kind as this grid,
                    // keeping their order.
                    var otherCollection = AllQueue.Where((item) => { return item.IsSyncAction == isSync; }).ToList();
                    

                    if (otherCollection.Count > collection.Count)
                    {
                        // Appends by position, which assumes the grid already holds the first
                        // items of the filtered list in the same order. For example, 100 shown
                        // rows, 400 matching items and a minCount of 250 add items 100 to 249.
                        // With only 180 matching items, items 100 to 179 are added.
                        foreach (var item in otherCollection.Take(minCount).Skip(collection.Count))
                        {
                            collection.Add(item);
                        }
                    }
                }
            }
        }

        private ICommand GetExportSyncCommand()
        {
            return ExportSyncCommand2;
        }

        private void SetExportSyncCommand(ICommand value)
        {
            ExportSyncCommand2 = value;
        }

        private ICommand GetExportAllCommand()
        {
            return ExportAllCommand2;
        }

        private void SetExportAllCommand(ICommand value)
        {
            ExportAllCommand2 = value;
        }

        private ICommand GetScrollChangedCommand()
        {
            return ScrollChangedCommand2;
        }

        private void SetScrollChangedCommand(ICommand value)
        {
            ScrollChangedCommand2 = value;
        }

        private ICommand GetCancelCommand()
        {
            return CancelCommand;
        }

        private void SetCancelCommand(ICommand value)
        {
            CancelCommand = value;
        }

        private ICommand GetClearCompletedCommand()
        {
            return ClearCompletedCommand;
        }

        private void SetClearCompletedCommand(ICommand value)
        {
            ClearCompletedCommand = value;
        }

        private ICommand GetOpenFolderCommand()
        {
            return OpenFolderCommand;
        }

        private void SetOpenFolderCommand(ICommand value)
        {
            OpenFolderCommand = value;
        }

        private ICommand GetRetryCommand()
        {
            return RetryCommand;
        }

        private void SetRetryCommand(ICommand value)
        {
            RetryCommand = value;
        }

        private ICommand GetRemoveCommand()
        {
            return RemoveCommand;
        }

        private void SetRemoveCommand(ICommand value)
        {
            RemoveCommand = value;
        }

        private ICommand GetPauseCommand()
        {
            return PauseCommand;
        }

        private void SetPauseCommand(ICommand value)
        {
            PauseCommand = value;
        }

        private ICommand GetResumeCommand()
        {
            return ResumeCommand;
        }

        private void SetResumeCommand(ICommand value)
        {
            ResumeCommand = value;
        }

        private ICommand GetShowDetailsCommand()
        {
            return ShowDetailsCommand;
        }

        private void SetShowDetailsCommand(ICommand value)
        {
            ShowDetailsCommand = value;
        }

        private ICommand GetCopyPathCommand()
        {
            return CopyPathCommand;
        }

        private void SetCopyPathCommand(ICommand value)
        {
            CopyPathCommand = value;
        }

        private IView GetActiveView()
        {
            return ActiveView;
        }

        private void SetActiveView(IView value)
        {
            ActiveView = value;
        }

        /// <summary>
        /// Each queue getter hands out the backing collection itself, so changes made through it
        /// reach any bound grid.
        /// </summary>
        private ObservableCollection<FileActivityItem> GetMyQueue()
        {
            return AllItems;
        }

        private ObservableCollection<FileActivityItem> GetAllQueue()
        {
            return SyncItems;
        }

        private ObservableCollection<FileActivityItem> GetSyncQueue()
        {
            return MyItems;
        }

        private ObservableCollection<FileActivityItem> GetPendingQueue()
        {
            return FailedItems2;
        }

        private ObservableCollection<NotificationItem> GetNotifications()
        {
            return NotificationItems;
        }
        #endregion Private Methods

        /// <summary>
        /// Rows a grid shows per page; scrolling loads whole pages ahead (see ScrollChanged).
        /// </summary>
        private const int PAGE_SIZE = 50;

        /// <summary>
        /// Dispatcher of the window that owns this state, kept for marshalling work onto its UI
        /// thread.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        /// <summary>
        /// The window's queues follow the file activity queue and the notifications from the
        /// moment it is created; the export, clear and item commands act on them.
        /// </summary>
        public FileActivityWindowState(IView view)
        {
            View = view;
            // Falls back to the application's dispatcher when the view or its window is null, so a
            // state built without a window still has a UI thread to use.
            _dispatcher = view?.Window?.Dispatcher ?? Application.Current.Dispatcher;

            // ExportAll, ExportSync and ScrollChanged take the raw command parameter; for
            // scrolling, that parameter is the ScrollChangedEventArgs.
            ExportAllCommand = new RelayCommand<object>(ExportAll);
            ExportMyCommand = new RelayCommand(() => new ExportCommand(this).Execute(false));
            ExportSyncCommand = new RelayCommand<object>(ExportSync);
            ScrollChangedCommand = new RelayCommand<object>(ScrollChanged);
            // The null-conditional makes clearing a no-op when the app has no notifications
            // handler.
            ClearNotificationsCommand = new RelayCommand(() => App.Instance.NotificationsHandler?.ClearAll());
            ClearFailCommand = new ClearAllCommand(this) { IsClearFail = true };
            CancelCommand = new ItemCancelCommand(view);
            RetryCommand = new ItemRetryCommand(view);

            // Each handler is subscribed only if the application provides it, so the window still
            // opens without them, but its queues will not follow those events.
            var fileActivityHandler = App.Instance?.FileActivityHandler;
            if (fileActivityHandler != null)
            {
                fileActivityHandler.TaskAdded += OnFileActivityUploadChangedAction;
                fileActivityHandler.TaskRemoved += OnFileActivityUploadRemovedAction;
                fileActivityHandler.TaskFinished += OnFileActivityUploadFactChangedAction;
            }

            var notificationsHandler = App.Instance?.NotificationsHandler;
            if (notificationsHandler != null)
            {
                notificationsHandler.NotificationsAdded += OnNotificationChangedAction;
                notificationsHandler.NotificationsRemoved += OnNotificationRemovedAction;
            }

            // Registers this instance as a recipient of policy setting updates for as long as the
            // messenger holds the registration.
            Messenger.Default.Register<PolicySettingsUpdatedMessage>(this, PolicySettingsUpdatedMessageHandler);
        }

        /// <summary>
        /// Tells the main window how many notices wait here (notifications and failed transfers)
        /// and the most severe level among them; a failed transfer counts as an error.
        /// </summary>
        private void UpdateNotificationsStatus()
        {
            // A failed transfer outranks everything and forces Error. Otherwise the highest Level
            // value among notifications is used, and Info when there are none. For example, no
            // failures and notifications at Info and Warning yield Warning.
            var level = FailedItems.Count > 0 ? DorviVio.Windows.Common.Messages.NotificationLevel.Error
                : Notifications.Count > 0 ? Notifications.Max(n => n.Level) : DorviVio.Windows.Common.Messages.NotificationLevel.Info;
            // The count sent adds notifications and failed transfers, so 3 notifications and 2
            // failures report 5.
            Messenger.Default.Send(new Messages.NotificationsStatusMessage(Notifications.Count + FailedItems.Count, level));
        }

        // Backing members the pieces of this class read and write (declared nowhere else).
        private ObservableCollection<FileActivityItem> AllItems;
        private ObservableCollection<FileActivityItem> FailedItems2;
        /// <summary>
        /// Set to false by ExportSync so the export drop-down closes when a sync export starts.
        /// </summary>
        private bool IsExportAllDropDownOpen;
        private ObservableCollection<FileActivityItem> MyItems;
        /// <summary>
        /// Row counts last computed by ScrollChanged for the non-sync grid and, below, for the sync
        /// grid. Both start at zero until the first vertical scroll.
        /// </summary>
        private int MyMinCount;
        private ObservableCollection<NotificationItem> NotificationItems;
        private ObservableCollection<FileActivityItem> SyncItems;
        private int SyncMinCount;
    }
}
