/*
 * Sets up the share window's data and recipient lookup. Loaded registers for debug-settings
 * messages and loads the drive's policy and the user's maximum duration on a background task. It
 * then sets the sharing flags and applies the expiry limits to the options. When an existing share
 * is edited, LoadShareInfo turns its shared-out entries into recipients. The autocomplete timer
 * runs QueryRecipients, which filters the suggestions and appends the current recipients.
 * CheckNewRecipient validates an entered recipient before it is accepted.
 */
using Autofac;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Common.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.LocalStore.Models;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Explorer.Extensions;
using System.Windows;
using DorviVio.Desktop.UI.Support;
using System.Timers;
using DorviVio.Windows.Explorer.Interfaces;
using System.ComponentModel;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Aspects;
using DorviVio.Windows.Common.Exceptions;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Each tick re-runs the lookup for whatever text is stored in _autoCompleteQuery, so that
        /// field must be set before the timer fires.
        /// </summary>
        private void AutoCompleteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            QueryRecipients(_autoCompleteQuery);
        }

        protected virtual void Initialize()
        {
            // The blank entry starts as a group-or-user recipient and uses the same OTP patterns
            // that LoadShareInfo gives loaded users.
            SelectedUser = new UserItem(OTPRegexps) { RecipientType = RecipientType.GroupOrUser };
        }

        private void DebugSettingsChangedMessageHandler(DebugSettingsChangedMessage message)
        {
            // Only the show-share-files flag is taken from the settings message, and it arrives
            // only between Loaded and Unloaded, while the handler is registered.
            IsShowShareFiles = message.Debug.IsShowShareFiles;
        }

        protected virtual async Task InitializePolicy()
        {
            // The drive is the one the shared files are on.
            DriveId = Files?.FirstOrDefault()?.Root?.StorageInfo?.DriveId ?? DriveId;
            // The background task assigns policy, and it is read only after that task is awaited.
            // If no storage entry matches DriveId, it stays null.
            DorviVio.Windows.Common.Config.DrivePolicySettings policy = null;
            var task1 = Task.Run(() =>
            {
                // The share policy is the drive's (its default share duration) and the user's (its
                // maximum duration; none gives five years, as for file requests).
                var config = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;
                // With no matching policy, the default duration is 0 days, so defaultExpireAt is
                // the load time itself. For example, a duration of 7 loaded at 09:00 Monday gives
                // 09:00 the next Monday.
                policy = config.Storages?.FirstOrDefault(s => s.DriveId == DriveId)?.PolicySettings;
                // Both limits are taken from the clock when the policy loads, e.g. MaxDuration =
                // 30 loaded at 10:00 on the 1st gives a cap of 10:00 on the 31st.
                defaultExpireAt = DateTime.Now + TimeSpan.FromDays(policy?.DefaultShareDuration ?? 0);
                // A MaxDuration of zero or below, such as -1, sets the cap five calendar years
                // after load.
                maxExpireAt = config.UserSettings.MaxDuration <= 0 ? DateTime.Now.AddYears(5) : DateTime.Now.Add(TimeSpan.FromDays(config.UserSettings.MaxDuration));
            });

            // The task writes policy and both limits, so the flags below must not be read before
            // it completes.
            await task1;

            // The sharing the drive allows (a drive without a policy limits neither) and the OTP and
            // expiry it asks for, as the file request window takes its drive's request policy.
            IsInternalSharingEnabled = policy?.InternalSharing ?? true;
            IsExternalSharingEnabled = policy?.ExternalSharing ?? true;
            IsOtp = policy?.OTPRequired ?? false;
            // The two "not required" flags invert the policy values. A drive without a policy
            // therefore needs neither OTP nor an expiry date.
            IsOtpNotRequired = !IsOtp;
            IsExpiryNotRequired = !(policy?.ExpireRequired ?? false);

            // A new share starts from them; an edited share keeps the options it has.
            if (Mode == CreateShareWindowMode.Create)
            {
                ShareOptions.ExpireAt = defaultExpireAt;
                ShareOptions.IsOtp = IsOtp;
                // When expiry is not required, a new share starts with no expiry.
                // CheckShareOptions then resets its ExpireAt to the default date.
                ShareOptions.IsNoExpiry = IsExpiryNotRequired;
            }
        }

        protected virtual async void Loaded(object parameter)
        {
            // In edit mode the first recipient is selected, so its options are shown.
            if (Mode == CreateShareWindowMode.Edit && Recipients.Count > 0)
                SelectedRecipientIndex = 0;

            Messenger.Default.Register<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);

            // The error flag starts raised before the policy load begins, and nothing in this
            // method clears it.
            hasErrors = true;

            // The drive's policy, then the expiry limits it gives the options.
            await InitializePolicy();
            // This must run after the await, because it reads defaultExpireAt and maxExpireAt,
            // which InitializePolicy has just set.
            CheckShareOptions();
        }

        protected virtual void Unloaded(object parameter)
        {
            // Removes every DebugSettingsChangedMessage registration of this instance, undoing the
            // one made in Loaded.
            Messenger.Default.Unregister<DebugSettingsChangedMessage>(this);
        }

        protected virtual void CheckShareOptions()
        {
            // With no expiry, the date is reset to the policy default. The allowed range is then
            // the current time up to the cap fixed at policy load.
            if (_shareOptions.IsNoExpiry)
                _shareOptions.ExpireAt = defaultExpireAt;

            // The minimum is taken at each call. A call at 14:00 makes 14:00 today the earliest
            // allowed date.
            _shareOptions.MinExpireAt = DateTime.Now;
            _shareOptions.MaxExpireAt = maxExpireAt;
        }

        protected virtual void CheckRecipients()
        {
            // Each recipient's own options get the same reset and range as the window's options.
            foreach (var item in Recipients)
            {
                if (item.Options.IsNoExpiry)
                    item.Options.ExpireAt = defaultExpireAt;

                item.Options.MinExpireAt = DateTime.Now;
                item.Options.MaxExpireAt = maxExpireAt;
            }

            if (Mode == CreateShareWindowMode.Edit && Recipients.Count > 0)
            {
                // -1 means nothing is selected, and it is treated as the first recipient.
                var index = SelectedRecipientIndex == -1 ? 0 : SelectedRecipientIndex;

                // The index is stepped through -1 so the setter receives a different value twice,
                // even if the index was already selected.
                SelectedRecipientIndex = -1;
                SelectedRecipientIndex = index;

                // With a single recipient, the selection handler is also called directly with it.
                if (Recipients.Count == 1)
                    SelectedUsersChangedExecute(Recipients[0]);
            }
        }

        protected virtual async void CheckLoadSharedFileInfo()
        {
            // File info is loaded only for exactly one recipient and one file. Every other
            // combination does nothing.
            if (Recipients.Count == 1 && Files.Count == 1)
            {
                var shareItem = Files.FirstOrDefault();
                await LoadSharedFileInfo(shareItem);
            }
        }

        private async Task LoadSharedFileInfo(StorageItem storageItem)
        {
            //1. get the shared item's info from its drive
            storageItem.GetStorageItemPath(out var relPath, out _, out var storageInfo);
            // Without storage info there is no drive to ask, so the method returns before any
            // request.
            if (storageInfo == null)
                return;

            // The drive is asked using the storage name and a path built from the relative path
            // and that storage.
            var h = await _driveFilesApi.GetFileInfo(storageInfo.Name, DorviVio.Windows.Common.Soap.StorageSoapHandler.GetStoragePath(relPath, storageInfo));
        }

        /// <summary>
        /// Opens an edited share with the recipients it has: the shared-out entry the window was
        /// opened for (or each entry of its group) becomes a recipient with that share's options, as
        /// the file request window loads the recipients of its requests.
        /// </summary>
        public void LoadShareInfo(DorviVio.Windows.Explorer.ViewModel.SharedFiles.SharedFileItem share)
        {
            // Clearing first means a second call replaces the recipients instead of adding to
            // them.
            Recipients.Clear();
            // Group entries are used when there are any; otherwise the entry itself is used. A
            // group of three gives three recipients, and the entry itself is not added separately.
            foreach (var item in share.GroupItems.Count > 0 ? share.GroupItems : new List<DorviVio.Windows.Explorer.ViewModel.SharedFiles.SharedFileItem> { share })
            {
                // Each user is copied into an item built with this window's OTP patterns.
                UserItem user = new UserItem(OTPRegexps);
                item.User.CopyTo(user);
                var rec = new ShareRecipientItem
                {
                    User = user,
                    Options = new ShareOptionsItem(this)
                    {
                        ShareId = int.Parse(item.ShareId),
                        ExpireAt = item.ExpireAt,
                        IsNoExpiry = item.IsNoExpiry,
                        IsOtp = item.IsOtp,
                        IsViewOnly = item.IsViewOnly,
                        NotificationState = item.NotificationState,
                        IsNotifications = item.IsNotifications,
                        NumberOfDownload = item.NumberOfDownload,
                        RemainingDownloads = item.RemainingDownloads
                    }
                };
                Recipients.Add(rec);
                // After the loop, ShareOptions holds the last recipient's options.
                ShareOptions = rec.Options;
            }

            // The recipients as loaded, which the share command compares the edited list with.
            _originalRecipients = new List<ShareRecipientItem>(Recipients);
        }

        protected virtual ShareUserAutoCompleteProvider CreateAutoCompleteProvider()
        {
            // The version check picks the group-aware provider bound to the drive; otherwise it
            // picks the user provider with exclusive flags. For example, internal off and external
            // on gives IsOnlyExternal true and IsOnlyInternal false.
            if (_apiVersionProvider.IsVersion_8_1_1())
            {
                return new ShareUserGroupAutoCompleteProvider(DriveId)
                {
                    IncludeInternal = IsInternalSharingEnabled,
                    IncludeExternal = IsExternalSharingEnabled,
                    IncludeGroups = true,
                    IncludeExternalGroups = IsExternalSharingEnabled && IsSupportExternalGroups
                };
            }

            return new ShareUserAutoCompleteProvider()
            {
                IsOnlyExternal = !IsInternalSharingEnabled,
                IsOnlyInternal = !IsExternalSharingEnabled
            };
        }

        private async void QueryRecipients(string query)
        {
            List<DorviVio.Windows.Common.Data.UserToShareExtended> result;

            // This makes the same choice as CreateAutoCompleteProvider, with a new provider built
            // for each query.
            if (_apiVersionProvider.IsVersion_8_1_1())
            {
                var provider801 = new ShareUserGroupAutoCompleteProvider(DriveId)
                {
                    IncludeInternal = IsInternalSharingEnabled,
                    IncludeExternal = IsExternalSharingEnabled,
                    IncludeGroups = true,
                    IncludeExternalGroups = IsExternalSharingEnabled && IsSupportExternalGroups
                };
                // The provider logs a failed lookup and gives null.
                result = await provider801.GetSuggestions(query);
            }
            else
            {
                var provider = new ShareUserAutoCompleteProvider() { IsOnlyExternal = !IsInternalSharingEnabled, IsOnlyInternal = !IsExternalSharingEnabled };
                result = await provider.GetSuggestions(query);
            }

            // A null result leaves items null, and it is replaced by an empty list further down.
            var items = result?.Select(CreateUserItem).ToList();
            if (items != null)
            {
                // The loop runs over a copy because removing from the list being enumerated would
                // throw.
                foreach (var item in items.ToList())
                {
                    // Suggestions that are already recipients, or that have the User type, are
                    // dropped. For example, five suggestions with one existing recipient and two
                    // User-type entries, all distinct, leave two.
                    if (Recipients.Any(m => m.User.Equals(item)) || item.RecipientType == RecipientType.User)
                        items.Remove(item);
                }
            }

            if (items == null)
                items = new List<UserItem>();

            // Current recipients are appended after the suggestions, so the source holds them even
            // when the lookup returns nothing.
            foreach (var item in Recipients)
            {
                items.Add(item.User);
            }

            // Each query replaces the whole source with a new collection.
            AutoCompleteSource = new System.Collections.ObjectModel.ObservableCollection<UserItem>(items);
        }

        protected virtual bool CheckNewRecipient(UserItem newRecipient)
        {
            // The checks run in order, and the first failure shows its message and returns false.
            // Only the missing-name case uses ShowDialog.
            if (string.IsNullOrEmpty(newRecipient.FullName))
            {
                View.ShowDialog(LocaleStrings.Instance.NameNotEntered);
                return false;
            }

            // Groups skip the email check.
            if (!newRecipient.IsGroup && !newRecipient.CheckEmail())
            {
                View.ShowMessageBox(LocaleStrings.Instance.EmailNotEntered);
                return false;
            }

            // A mobile number is required only for an external, non-group recipient when the
            // window's options ask for OTP.
            if (ShareOptions.IsOtp && newRecipient.IsExternal && !newRecipient.IsGroup && !newRecipient.CheckMobile())
            {
                View.ShowMessageBox(LocaleStrings.Instance.RecipientHasNoMobile);
                return false;
            }

            var errors = newRecipient.GetErrors("Mobile").Cast<string>();
            if (errors.Count() > 0)
            {
                // The "\\n" literal joins the Mobile errors with a backslash followed by n, not a
                // line break.
                View.ShowMessageBox(string.Join("\\n", errors));
                return false;
            }

            return true;
        }
    }
}
