using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.ViewModel;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Log;
using GalsaRio.PostSharp.Aspects;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState
    {
        #region Messages handling

        private void ConflictFilesChangedMessageHandler(ConflictFilesChangedMessage message)
        {
            ConflictsCount = message.NewCount;
        }

        private async void PolicySettingsUpdatedMessageHandler(PolicySettingsUpdatedMessage message)
        {
            // The handler may be invoked off the UI thread, so the bound properties are changed
            // through the main thread.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => PolicySettingsUpdatedMessageHandlerDelegate(message.Settings, message.Storages));
        }

        private void PolicySettingsUpdatedMessageHandlerDelegate(UserSettings settings, List<StorageSettings> storages)
        {
            IsDesktopSyncEnabled = settings.DesktopSync;
            if (settings.UploadRequests != IsUploadRequestSupported)
            {
                IsUploadRequestSupported = settings.UploadRequests;
            }
            // True when the folder tree currently has a My Files root.
            var diff = FoldersTree.FirstOrDefault(s => s.Type == RootItemType.Storage) != null;
            // A storage with null policy settings counts as not sharing, and a null storages list
            // counts as no sharing at all.
            var diff1 = storages?.Exists(s => (s.PolicySettings?.ExternalSharing ?? false) || (s.PolicySettings?.InternalSharing ?? false)) ?? false;
            // Storage infos are built only when the presence of a My Files root differs from
            // whether any storage allows internal or external sharing; otherwise null is passed
            // and no new list is supplied. If that mismatch occurs while storages is null,
            // null is passed as well.
            var storageInfos = diff != diff1 ? storages?.ConvertAll(s => s.ToStorageInfo()) : null;
            IsTagSupported = settings.DocumentTagsConfigured;
            _syncCommonService.RunLoadTagCategoriesTask();

            // A null NewDocuments setting leaves NewDocuments null rather than an empty list.
            NewDocuments = settings.NewDocuments?.ConvertAll(d => new NewDocumentItem(d, NewDocumentCommand));
            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(DriveCategories)); // update ui

            CheckUploadFileNotificationBannerVisibility();
            RefreshStoragesListInternal(storageInfos);
        }

        private void CheckUploadFileNotificationBannerVisibility()
        {
            var settings = Configuration.Instance.UserSettings;
            // check only if upload notification exists
            if (settings.UploadFileNotification != null && settings.IsUploadFileNotificationConfigured)
            {
                // Dates are compared in UTC, so the daily boundary and the Monday or
                // first-of-month checks follow UTC, not local time.
                var current = DateTime.UtcNow;
                // check the banner from the last time has been shown or (re)configured (show today)
                if ((!settings.LastUploadFileNotificationUpdated.HasValue || current.Date > settings.LastUploadFileNotificationUpdated.Value.Date) &&
                    !settings.IsShowUploadFileNotificationPopup && !settings.IsShowUploadFileNotificationBanner)
                {
                    // check the frequency for showing
                    switch (settings.UploadFileNotification.FrequencyType)
                    {
                        // Daily matches on any day. The later cases match only on their
                        // calendar day, and any other frequency shows nothing.
                        case NotificationFrequencyType.Daily:
                        case NotificationFrequencyType.Weekly when current.DayOfWeek == DayOfWeek.Monday:
                        case NotificationFrequencyType.Monthly when current.Day == 1:
                        case NotificationFrequencyType.Custom when settings.UploadFileNotification.CustomDays.Contains(current.DayOfWeek):
                            Configuration.Instance.UpdateSettings(config =>
                            {
                                config.UserSettings.IsShowUploadFileNotificationBanner = true;
                                // Saving the time blocks a second banner on the same UTC day.
                                config.UserSettings.LastUploadFileNotificationUpdated = current;
                                return true;
                            });
                            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsShowUploadFileNotificationBanner));
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
