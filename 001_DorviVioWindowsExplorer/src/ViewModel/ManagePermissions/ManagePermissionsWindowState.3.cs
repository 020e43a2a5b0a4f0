using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Diagnostics;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Extensions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Soap13;
using DorviVio.Windows.Common.SoapTypesExtensions;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Weblinks;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Models;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Services;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.Utils.MessageFilters;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Services;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        private void PermissionsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Creating an external recipient group is enabled only while the list holds at least
            // one external recipient that is not a group.
            IsCreateExternalRecipientGroupEnabled = PermissionsList.Any(r => r.IsExternal && !r.IsGroup);
        }

        protected async void Initialize(SyncCommonService syncCommonService)
        {
            _manageApi = ApiClientManager.Instance.ManageApi;

            PermissionsList = new ObservableCollection<PermissionItem>();
            PermissionsList.CollectionChanged += PermissionsList_CollectionChanged;

            CopyFromItems = LoadCopyFromSources();
        }

        private ObservableCollection<CopyFromItem> LoadCopyFromSources()
        {
            List<CopyFromItem> items = new List<CopyFromItem>();

            if (SoapManager.Instance.IsV13)
            {
                // On v13 servers the copy sources come from the manage API and carry a drive id
                // parsed from the storage URL; on older servers no drive id is set. An empty or
                // missing result gives an empty list.
                items = this._manageApi.GetSharedStorages().Result?.Result?.ConvertAll(s => new CopyFromItem
                {
                    DriveId = new Guid(ApiDrivesProvider.GetDriveIdFromUrl(s.StorageUrl)),
                    Name = s.StorageName,
                    Url = s.StorageUrl
                }) ?? new List<CopyFromItem>();
            }
            else
            {
                items = ShareSoapHandler.Instance.GetCopyFromSharedStorages()?.Result?.ConvertAll(s => new CopyFromItem
                {
                    Name = s.StorageName,
                    Url = s.StorageUrl
                }) ?? new List<CopyFromItem>();
            }

            // remove this folder
            if (Folder != null && items.Count > 0)
            {
                // The folder being edited is removed from the sources by an exact URL match, so it
                // cannot copy permissions from itself.
                items = items.FindAll(s => !s.Url.Equals(Folder.FileUrl));
            }

            return new ObservableCollection<CopyFromItem>(items);
        }

        private void AutoCompleteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Autocomplete is suspended while an existing recipient is being edited, so typing
            // does not trigger a query.
            if (IsRecipientEditMode) return;

            QueryRecipients(_autoCompleteQuery);
        }

        protected virtual void Loaded(object parameter)
        {
            hasErrors = true;
        }

        protected virtual ShareUserAutoCompleteProvider CreateAutoCompleteProvider()
        {
            if (SoapManager.Instance.IsVersion_8_1_1())
            {
                return new ShareUserGroupAutoCompleteProvider(DriveId)
                {
                    IncludeInternal = IsInternalsEnabled,
                    IncludeExternal = IsExternalsEnabled,
                    IncludeGroups = true,
                    IncludeExternalGroups = IsSupportExternalGroups
                };
            }

            return new ShareUserAutoCompleteProvider()
            {
                IsOnlyExternal = !IsInternalsEnabled,
                IsOnlyInternal = !IsExternalsEnabled
            };
        }

        private async void QueryRecipients(string query)
        {
            await Task.Run(() =>
            {
                BusyLock.Using(BusyLock.DefaultTimeout, () =>
                {
                    // Queries of one character or blank text are ignored, so at least two
                    // characters are needed.
                    if (string.IsNullOrWhiteSpace(AutoCompleteQuery) ||
                               AutoCompleteQuery.Length <= 1) return;

                    Recipient.FullName = AutoCompleteQuery;

                    IAutoCompleteProvider<UserItem> autoCompleteProvider = CreateAutoCompleteProvider();

                    var recipients = autoCompleteProvider.QueryAsync(query);
                });
            });
        }
        
        /// <summary>
        /// Add Recipient from Recipient
        /// </summary>
        private void AddPermission(UserItem recipient)
        {
            // A recipient needs a full name, an email unless it is a group, and a mobile number if
            // it is external and OTP is on; otherwise only a validation error is raised.
            if (Recipient == null || string.IsNullOrEmpty(Recipient.FullName) || (!Recipient.IsGroup && string.IsNullOrEmpty(Recipient.Email) || (Recipient.IsExternal && string.IsNullOrEmpty(recipient.Mobile) && this.IsOtp)))
            {
                if (errorsChangedHandler == null) return;

                errorsChangedHandler(this, new DataErrorsChangedEventArgs("Recipient"));
                return;
            }

            // Remove existing recipients (update mode)
            PermissionsList.Where(p => (p.UserFullname ?? "").Equals(Recipient.FullName, StringComparison.InvariantCultureIgnoreCase) ||
                                        p.UserId == Recipient.UserId).ToList().ForEach(p => PermissionsList.Remove(p));
            
            // add permissions
            PermissionsList.Add(new PermissionItem
            {
                Permission = Recipient.IsExternal || Recipient.IsExternalGroup ? StorageAccess.ReadOnly : StorageAccess.ReadWrite,
                IsAllowDownload = this.IsDownloadPermissionSupported,
                IsAllowWebEdit = this.IsWebEditSupported,
                UserId = Recipient.UserId,
                UserType = Recipient.RecipientType,
                UserFullname = Recipient.FullName,
                Email = Recipient.Email,
                Mobile = Recipient.Mobile,
                IsExternal = Recipient.IsExternal,
                IsNew = true
            });

            // Clear recipient text box.
            CancelRecipient(null);
        }

        /// <summary>
        /// Change Permission for selected row
        /// </summary>
        private void ChangePermission(StorageAccess permission)
        {
            // An index outside the list, including -1 when nothing is selected, is ignored.
            if(SelectedPermissionIndex < 0 || SelectedPermissionIndex >= PermissionsList.Count) return;

            var item = this.PermissionsList[SelectedPermissionIndex];

            this.PermissionsList[SelectedPermissionIndex].Permission = permission;
            foreach (var p in PermissionsList)
            {
                // A negated id marks a linked entry for the same recipient, for example UserId 42
                // and -42; changing the selected row also changes every row whose id is the
                // negation of the selected id, so both stay at the same permission.
                if (-item.UserId == p.UserId)
                {
                    p.Permission = permission;
                }
            }
        }

        /// <summary>
        /// Copy permissions from wrapper
        /// </summary>
        private void CopyPermissionsFromWrapper(CopyFromItem copyFromItem)
        {
            CopyPermissionsFrom(copyFromItem);
        }
        
        /// <summary>
        /// Copy permissions from a selected path
        /// </summary>
        private async Task CopyPermissionsFrom(CopyFromItem copyFromItem)
        {
            try
            {
                // The current list is cleared before the source is read, so a failed or empty
                // lookup leaves the dialog with no recipients.
                PermissionsList.Clear();

                var pathsUrl = copyFromItem.Url;

                if (SoapManager.Instance.IsV13) // copy by drive id
                {
                    var driveId = new Guid(ApiDrivesProvider.GetDriveIdFromUrl(copyFromItem.Url));

                    // The drive id taken from the URL is overridden by the one stored on the item
                    // whenever the two differ.
                    if (driveId != copyFromItem.DriveId) driveId = copyFromItem.DriveId;

                    var driveInfo = _manageApi.GetDrive(driveId).Result;
                    // A StatusCode of 0 means the drive lookup succeeded; otherwise the folder URL
                    // is taken from the matching shared storage, and if none matches the source
                    // URL is used unchanged.
                    if (driveInfo != null && driveInfo.StatusCode == 0)
                        pathsUrl = driveInfo.RootUrl + "/" + copyFromItem.FileName;
                    else
                    {
                        var storages = ShareSoapHandler.Instance.GetCopyFromSharedStorages().Result;
                        var storage = storages.FirstOrDefault(s => s.StorageUrl.Equals(copyFromItem.Url));
                        if (storage != null) pathsUrl = storage.StorageFolderUrl;
                    }

                    // The storage lookup is by folder path, so a trailing slash is appended when
                    // missing, for example "a/b" becomes "a/b/".
                    if (pathsUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase) == false)
                    {
                        pathsUrl += "/";
                    }

                    BusyLock.Using(BusyLock.DefaultTimeout, () =>
                    {
                        var storageItem = _manageApi.GetStorageByPath(pathsUrl).Result?.Result;

                        // Nothing is copied when the source is not found, or when it belongs to a
                        // tenant and the source's user id is 1 or it holds no reshared
                        // permissions; the list has already been cleared by then.
                        if (storageItem == null ||
                            !string.IsNullOrEmpty(storageItem.Tenant) && (copyFromItem.UserId == 1 || !copyFromItem.IsResharedPermissions))
                        {
                            return;
                        }

                        // skip for external, manager or guest users
                        if (storageItem.IsExternal || storageItem.StorageType == StorageType.Guest ||
                            storageItem.SharedLocation != null && string.Equals(storageItem.SharedLocation.Category, "SAN"))
                            return;

                        foreach (var u in storageItem.LocationPolicy.UsersToShare)
                        {
                            // The storage owner is skipped unless that owner is user 1, because
                            // the owner row is added separately at the end.
                            if (storageItem.OwnerUser != null && u.UserId == storageItem.OwnerUser.UserId && storageItem.OwnerUser.UserId != 1)
                            {
                                continue;
                            }

                            if (u.Permission == StorageAccess.None) continue;

                            bool isInitiator = storageItem.InitiatorInfo != null && u.UserId == storageItem.InitiatorInfo.UserId;
                            // The share initiator is skipped unless the initiator is user 1; in
                            // that case the row is kept and marked as initiator.
                            if (isInitiator && storageItem.InitiatorInfo.UserId != 1) continue;

                            if (u.RecipientType == RecipientType.External || u.RecipientType == RecipientType.ExternalGroup)
                                continue; // #EAS-9863 : Copy permissions excludes external users < ver. 10.0
                            
                            // skip for already added users
                            if (!this.IsUserNotShared(u)) continue;

                            // The list is bound to the UI, so rows are added on the main window's
                            // dispatcher while the loop runs on the caller's thread under the busy
                            // lock.
                            Application.Current.MainWindow.Dispatcher.Invoke(() =>
                            {
                                PermissionsList.Add(new PermissionItem
                                {
                                    Permission = u.Permission,
                                    IsAllowDownload = this.IsDownloadPermissionSupported,
                                    IsAllowWebEdit = this.IsWebEditSupported,
                                    UserId = u.UserId,
                                    UserType = (RecipientType)u.RecipientType,
                                    UserFullname = u.Fullname,
                                    Email = u.Email,
                                    Mobile = u.Mobile,
                                    IsLastPermission = false,
                                    IsShareInitiator = isInitiator,
                                    IsExternal = u.IsExternal,
                                    IsGroup = u.IsGroup,
                                    IsExternalGroup = ((UserToShareExtended)u).IsExternalGroup,
                                });
                            });
                        }

                        // The owner row with UserId 0 is always appended after the copied users,
                        // even when none were copied, so the list ends with the storage owner at
                        // ReadWrite.
                        var lastItem = new PermissionItem()
                        {
                            UserId = 0,
                            Permission = StorageAccess.ReadWrite,
                            IsAllowDownload = this.IsDownloadPermissionSupported,
                            IsAllowWebEdit = this.IsWebEditSupported,
                            UserType = RecipientType.CurrentUser,
                            UserFullname = storageItem.StorageOwnerUserName,
                            IsLastPermission = true
                        };

                        Application.Current.MainWindow.Dispatcher.Invoke(() =>
                        {
                            PermissionsList.Add(lastItem);

                            // Every row except the one just added is marked as a last permission
                            // unless its UserId is 1, so user 1 never carries the flag from here.
                            PermissionsList.Where(p => lastItem == null || !p.Equals(lastItem))
                                .ForEach(p => p.IsLastPermission = p.UserId != 1);

                            if (SoapManager.Instance.IsVersion_12_1())
                            {
                                if (storageItem.LocationPolicy != null)
                                {
                                    IsExpiry = storageItem.LocationPolicy.InvitationExpiredDate != 0;
                                    // With no expiry date stored the form proposes one 7 days
                                    // ahead, in UTC on version 8.1.1 servers and in local time
                                    // otherwise.
                                    ExpireAt = storageItem.LocationPolicy.InvitationExpiredDate != 0
                                        ? storageItem.LocationPolicy.InvitationExpiredDate.ToDateTime()
                                        : SoapManager.Instance.IsVersion_8_1_1()
                                            ? DateTime.UtcNow.AddDays(7)
                                            : DateTime.Now.AddDays(7);

                                    // A quota of -1 means no quota, so the quota switch is turned
                                    // off but the value is still copied.
                                    IsQuota = storageItem.LocationPolicy.StorageQuota != -1;
                                    Quota = storageItem.LocationPolicy.StorageQuota;
                                }
                            }
                        });
                    });
                }
                else
                {

                    // remove the starting slash ("/")
                    if (pathsUrl.StartsWith("/"))
                        pathsUrl = pathsUrl.Substring(1);

                    await Task.Run(() =>
                    {
                        BusyLock.Using(BusyLock.DefaultTimeout, () =>
                        {
                            try
                            {
                                var storageItemFacade = new StorageItemFacade(pathsUrl);
                                var storageItem = storageItemFacade.GetByPath();

                                if (storageItem == null ||
                                    !string.IsNullOrEmpty(storageItem.Tenant) && (copyFromItem.UserId == 1 || !copyFromItem.IsResharedPermissions))
                                {
                                    return;
                                }

                                foreach (var user in storageItem.UsersToShare)
                                {
                                    if (user.User.Permission == StorageAccess.None)
                                        continue;

                                    // On version 12.1 servers external users and external groups
                                    // are left out when copying.
                                    if (SoapManager.Instance.IsVersion_12_1() && (user.CtUserType == (int)RecipientType.External || user.CtUserType == (int)RecipientType.ExternalGroup))
                                        continue;

                                    // skip for already added users
                                    if (!IsUserNotShared(user.User)) continue;

                                    Application.Current.MainWindow.Dispatcher.Invoke(() =>
                                    {
                                        PermissionsList.Add(new PermissionItem
                                        {
                                            Permission = (user as EUserToShareExtended).Permission,
                                            UserId = user.User.UserId,
                                            UserType = (RecipientType)(user as EUserToShareExtended).CtUserType,
                                            UserFullname = user.User.FullName,
                                            Email = user.User.UserEmail,
                                            Mobile = user.User.MobileNumber,
                                            IsLastPermission = false,
                                            IsExternal = (user.User as EUser).UserType == (int)RecipientType.External || (user as EUserToShareExtended).IsExternalGroup,
                                            IsShareInitiator = storageItem.InitiatorInfo != null && user.User != null && user.User.ADUserID == storageItem.InitiatorInfo.ADUserID,
                                            IsGroup = user.User is EGroup
                                        });
                                    });
                                }

                                var lastItem = new PermissionItem()
                                {
                                    UserId = 0,
                                    Permission = StorageAccess.ReadWrite,
                                    UserType = RecipientType.CurrentUser,
                                    UserFullname = storageItem.StorageOwnerUserName,
                                    IsLastPermission = true
                                };

                                Application.Current.MainWindow.Dispatcher.Invoke(() =>
                                {
                                    PermissionsList.Add(lastItem);

                                    PermissionsList.Where(p => lastItem == null || !p.Equals(lastItem))
                                        .ForEach(p => p.IsLastPermission = p.UserId != 1);

                                    if (SoapManager.Instance.IsVersion_12_1())
                                    {
                                        if (storageItem.ExtendedInfo != null)
                                        {
                                            var policy = ((EStorageExtended)storageItem).ExtendedInfo;

                                            IsExpiry = policy.InvitationExpiredDate != 0;
                                            ExpireAt = policy.InvitationExpiredDate != 0
                                                ? policy.InvitationExpiredDate.ToDateTime()
                                                : SoapManager.Instance.IsVersion_8_1_1()
                                                    ? DateTime.UtcNow.AddDays(7)
                                                    : DateTime.Now.AddDays(7);

                                            IsQuota = policy.StorageQuota != -1;
                                            Quota = policy.StorageQuota;
                                        }
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                // Errors from the older server path are logged here so that the
                                // background task does not fail.
                                Logger.Error(ex);
                            }
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private bool IsUserNotShared(UserToShareExtended e)
        {
            // Returns true when no row with a permission other than None matches by full name
            // ignoring case or by user id; a null row name compares as empty.
            return PermissionsList.FirstOrDefault(p => ((p.UserFullname ?? "").Equals(e.Fullname, StringComparison.InvariantCultureIgnoreCase) || p.UserId == e.UserId) && p.Permission != StorageAccess.None) == null;
        }

        /// <summary>
        /// Show group users
        /// </summary>
        protected virtual async void ShowUsersForGroup(object oSelectedItem)
        {
            await Task.Run(() =>
            {
                BusyLock.Using(BusyLock.DefaultTimeout, () =>
                {
                    var pItem = oSelectedItem as PermissionItem;


                    if (pItem == null) return;

                    var extGroupsFactory = new ExternalGroupsFacade(SoapManager.Instance.SoapHandler.Provider.Session);

                    var items = extGroupsFactory.GetMembersToShare(new ShareLocation { LocationItemId = this.Folder.StorageToShareId, LocationName = this.Folder.Name }, pItem.UserId);
                    if (items == null)
                        items = new List<SharingPermission>();

                    var umExternalRecipientsHandler = new UManExternalRecipientsHandler(SoapManager.Instance.SoapHandler.Provider.Session);
                    UManExternalRecipient uManRecipient = umExternalRecipientsHandler.GetUserByIdForUM(pItem.UserId);
                    if (uManRecipient == null)
                    {
                        return;
                    }

                    // The group must still be listed, under its own id or its negated id, before
                    // members are added; if it was removed while the lookups ran, nothing is
                    // added.
                    if (PermissionsList.Any(p => p.UserId == pItem.UserId || p.UserId == -pItem.UserId) == false)
                    {
                        return;
                    }

                    foreach (var item in items)
                    {
                        // The first two characters of each member's ADUserID are compared with the
                        // external, OTP and SAML prefixes, and a match on any of them marks the
                        // member as external.
                        var external = string.CompareOrdinal(ConstDef.ADUserIDExternalPrefix, item.User.ADUserID.Substring(0, 2)) == 0 ||
                                       string.CompareOrdinal(ConstDef.ADUserIDOTPPrefix, item.User.ADUserID.Substring(0, 2)) == 0 ||
                                       string.CompareOrdinal(ConstDef.ADUserIDSAMLPrefix, item.User.ADUserID.Substring(0, 2)) == 0;

                        pItem.Subscribers.Add(new ExternalSubscriber
                        {
                            User = item.User,
                            Permission = item.Permission,
                            IsExternal = external,
                            IsAllowDownload = uManRecipient.ExternalGroupDefaultPermissionPolicy?.AllowedToDownload ?? false,
                            IsAllowWebEdit = uManRecipient.ExternalGroupDefaultPermissionPolicy?.AllowedToEdit ?? false
                        });
                    }
                });
            });
        }
        
        /// <summary>
        /// Resend invitation email
        /// </summary>
        public async void ResendEmail(PermissionItem pItem)
        {
            try
            {
                MessageBoxResult result;

                if (pItem.IsExternal)
                {
                    result = MessageBox.Show(LocaleStrings.Instance.StringResendEmailInvitation,
                         LocaleStrings.Instance.StringDorviVioVirtual, MessageBoxButton.YesNo);
                }
                else
                {
                    result = MessageBox.Show(LocaleStrings.Instance.StringResendNotificationEmail,
                         LocaleStrings.Instance.StringDorviVioVirtual, MessageBoxButton.YesNo);
                }

                if (result == MessageBoxResult.Yes)
                {
                    var msg = LocaleStrings.Instance.StringEmailSentMessage;

                    // The negated user id is what the external resend call below takes, so an item
                    // with UserId 42 is resent with id -42.
                    int id = -pItem.UserId;

                    if (pItem.IsNew)
                    {
                        if (SoapManager.Instance.IsVersion_12_1())
                        {
                            // On version 12.1 servers groups are resent by name, and other
                            // recipients by email, or by mobile when there is no email; a return
                            // value of 1 means the message was sent.
                            msg = await Task.Run(() => new ShareUsersFacade(SoapManager.Instance.SoapHandler.Provider.Session)
                                .ResendInvitationEmail(DriveId, pItem.IsGroup ? pItem.UserFullname :  pItem.Email ?? pItem.Mobile, pItem.IsExternal) == 1
                                    ? LocaleStrings.Instance.StringEmailSentMessage
                                    : LocaleStrings.Instance.StringEmailNotSentMessage);
                        }
                        else if (pItem.IsExternal)
                        {
                            msg = await Task.Run(() => ExternalRecipientsFacade.Constructor(SoapManager.Instance.SoapHandler.Provider.Session)
                                .ResendEmail(DriveId, pItem.Email, id) == 1
                                    ? LocaleStrings.Instance.StringEmailSentMessage
                                    : LocaleStrings.Instance.StringEmailNotSentMessage);
                        }
                        else
                        {
                            var users = pItem.UserFullname;

                            msg = await Task.Run(() => ShareSoapHandler.Instance.SendInvitationEmails(users) == 1
                                ? LocaleStrings.Instance.StringEmailSentMessage
                                : LocaleStrings.Instance.StringEmailNotSentMessage);
                        }
                    }
                    else
                    {
                        switch (pItem.UserType)
                        {
                            case RecipientType.Group:
                            case RecipientType.ExternalGroup:
                            case RecipientType.User:
                                // Saved internal users and groups get a resend of their
                                // notification, not a new invitation.
                                msg = await new NotificationHandler(SoapManager.Instance.SoapHandler.Provider.Session).Resend(pItem.UserId)
                                    ? LocaleStrings.Instance.StringNotificationResentMessage
                                    : LocaleStrings.Instance.StringEmailNotSentMessage;
                                break;

                            case RecipientType.External:

                                try
                                {
                                    // For saved external users the drive API is tried first, and
                                    // if it throws, the user handler is called with the negated
                                    // id.
                                    msg = await Task.Run(() => ApiDrivesProvider.ResendInvitationEmail(DriveId, pItem.Email, pItem.Mobile) == 1
                                        ? LocaleStrings.Instance.StringEmailSentMessage
                                        : LocaleStrings.Instance.StringEmailNotSentMessage);
                                }
                                catch (Exception)
                                {
                                    msg = await Task.Run(() => new ManageUserHandler(SoapManager.Instance.SoapHandler.Provider.Session).ResendEmailExternal(pItem.Email, id) == 1
                                        ? LocaleStrings.Instance.StringNotificationResentMessage
                                        : LocaleStrings.Instance.StringEmailNotSentMessage);
                                }
                                
                                break;

                        }
                    }

                    var title = LocaleStrings.Instance.StringDorviVioVirtual;

                    MessageBox.Show(msg, title, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void EditRecipient(PermissionItem pItem)
        {
            Recipient.UserId = pItem.UserId;
            Recipient.UserName = pItem.UserFullname;
            Recipient.FullName = pItem.UserFullname;
            Recipient.Email = pItem.Email;
            Recipient.Mobile = pItem.Mobile;
            Recipient.RecipientType = pItem.UserType;

            IsRecipientEditMode = true;
        }

        public void UpdateRecipient(UserItem recipient)
        {
            // The edited values are copied into the form first, so a validation error is shown
            // against what the user typed.
            recipient.CopyTo(Recipient);

            if (!recipient.IsValid())
            {
                errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("Recipient"));
                return;
            }
            
            // Only the first row with the same user id is updated; the negated linked entry keeps
            // its old name and contact data.
            var item = this.PermissionsList.Where(p => p.UserId == recipient.UserId).FirstOrDefault();
            if (item!=null)
            {
                item.UserFullname = recipient.UserName;
                item.Email = recipient.Email;
                item.Mobile = recipient.Mobile;
            }

            CancelRecipient(null);
        }

        public void CancelRecipient(object parameter)
        {
            Recipient.UserId =0;
            Recipient.RecipientType = RecipientType.User;
            Recipient.FullName="";
            Recipient.UserName = "";
            Recipient.Email = "";
            Recipient.Mobile="";
            AutoCompleteQuery = "";
            
            // Both error sets are raised again after the form is cleared, so messages from the
            // last entry disappear.
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("PermissionsList"));
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("Recipient"));

            IsRecipientEditMode = false;
        }

        public virtual bool Validate()
        {
            var result = true;

            // Saving needs at least one recipient who is not the share initiator; a list holding
            // only initiators fails the same way as an empty one.
            if (PermissionsList.Count == 0 || PermissionsList.Where(p => p.IsShareInitiator).Count() == PermissionsList.Count)
            {
                result = false;
                errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("PermissionsList"));
            }
            
            if (IsExpiry)
            {
                if (ExpireAt == null)
                {
                    result = false;
                    errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("ExpireAt"));
                }
                else
                {
                    // Check that expiry date is at least one hour greater then now
                    if (!this.isEditMode && ExpireAt != null && ((DateTime)ExpireAt).CompareTo(DateTime.Now.AddHours(1)) < 0)
                    {
                        result = false;
                        errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("ExpireAt"));
                    }
                    if (this.isEditMode && ExpireAt != null && ((DateTime)ExpireAt).CompareTo(DateTime.Now) < 0)
                    {
                        result = false;
                        errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("ExpireAt"));
                    }
                }
            }

            if (IsQuota)
            {
                if (Quota == null)
                {
                    result = false;
                    errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("Quota"));
                }
            }
            
            return result;
        }

        public virtual System.Collections.IEnumerable GetErrors(string propertyName)
        {
            List<string> errors = new List<string>();

            if ("PermissionsList".Equals(propertyName))
            {
                if (PermissionsList.Count == 0)
                {
                    errors.Add(LocaleStrings.Instance.StringNoRecipients);
                }
            }

            if ("Recipient".Equals(propertyName))
            {
                if (Recipient == null || string.IsNullOrEmpty(Recipient.FullName) || Recipient.UserId == 0)
                {
                    // With no name or no selected id, the pick-a-user message is shown only when
                    // both email and mobile are filled, and the other recipient checks are
                    // skipped.
                    if (!string.IsNullOrEmpty(Recipient.Email) && !string.IsNullOrEmpty(Recipient.Mobile))
                    {
                        errors.Add(LocaleStrings.Instance.StringPleaseSelectUser);
                        return errors;
                    }
                }

                if (!string.IsNullOrEmpty(Recipient.FullName) && !Recipient.IsGroup && string.IsNullOrEmpty(Recipient.Email))
                {
                    errors.Add(LocaleStrings.Instance.StringValidatorEmailNotValid);
                }
                else if (!string.IsNullOrEmpty(Recipient.FullName) && Recipient.IsExternal && string.IsNullOrEmpty(Recipient.Mobile) && IsOtp
                         || !string.IsNullOrEmpty(Recipient.Mobile) && !Recipient.CheckMobile())
                {
                    errors.Add(LocaleStrings.Instance.StringValidatorMobileNotValid);
                }
            }

            if ("ExpireAt".Equals(propertyName) && IsExpiry)
            {
                if (ExpireAt == null)
                    errors.Add(LocaleStrings.Instance.StringErrorValueCannotBeEmpty);
                else
                {
                    // Check that expiry date is at least one hour greater then now
                    if (!this.isEditMode && ExpireAt != null && ((DateTime)ExpireAt).CompareTo(DateTime.Now.AddHours(1)) < 0)
                    {
                        errors.Add(LocaleStrings.Instance.StringExpiresMustBeHourGreaterThanNow);
                    }

                    if (this.isEditMode && ExpireAt != null && ((DateTime)ExpireAt).CompareTo(DateTime.Now) < 0)
                    {
                        errors.Add(LocaleStrings.Instance.StringExpiresMustBeHourGreaterThanNow);
                    }
                }
            }

            // Switching expiry on or off asks for the expiry date errors to be checked again; the
            // same is done for the quota text below.
            if ("IsExpiry".Equals(propertyName)) errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("ExpireAt"));


            if ("Quota".Equals(propertyName) || "QuotaStr".Equals(propertyName))
            {
                if (IsQuota)
                {
                    if (Quota == null)
                        errors.Add(LocaleStrings.Instance.StringErrorValueCannotBeEmpty);
                    else if (Quota < 1)
                        errors.Add(LocaleStrings.Instance.StringErrorValueMustBeGreaterZero);
                }
            }

            if ("IsQuota".Equals(propertyName)) errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("QuotaStr"));


            return errors;
        }
        
        #region Property Event Members

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { errorsChangedHandler += value; }
            remove { errorsChangedHandler -= value; }
        }

        #endregion Property Event Members

        #region ICancelableViewModel Members

        public bool IsCanCancel()
        {
            return true;
        }

        #endregion ICancelableViewModel Members
    }
}
