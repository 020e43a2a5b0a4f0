/*
 * Backs the manage-permissions window: it edits the in-memory PermissionsList of a folder's share
 * and validates the share settings for the view. The constructor wires commands and the
 * auto-complete timer, then Initialize builds the list, the recipient being typed, the
 * server-dependent access levels and the sources permissions can be copied from. Loaded fills the
 * list from the folder's own permissions. Recipients are added, edited or reset through the shared
 * Recipient object, and every path ends in CancelRecipient, which clears it and leaves edit mode.
 * Validation failures raise ErrorsChanged with a property name, and the view then calls GetErrors
 * for that name to get the messages.
 */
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
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Soap13;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Services;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;
using ShareSoapHandler = DorviVio.Windows.Common.Soap.ShareSoapHandler;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        /// <summary>
        /// The window passes itself and the folder whose permissions it manages; the commands are
        /// wired to this state's handlers and the apply command sends the list.
        /// </summary>
        public ManagePermissionsWindowState(IView view, FolderItem folder, SyncCommonService syncCommonService)
        {
            View = view;
            Folder = folder;

            // Each command only forwards its parameter to the handler of the same name below;
            // ApplyPermissionsCommand is the one that gets the view instead of a handler.
            LoadedCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand(Loaded);
            AddPermissionCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<UserItem>(AddPermission);
            UpdateRecipientCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<UserItem>(UpdateRecipient);
            CancelRecipientCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand(CancelRecipient);
            ChangePermissionCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<StorageAccess>(ChangePermission);
            CopyPermissionsFromCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<CopyFromItem>(CopyPermissionsFromWrapper);
            ApplyPermissionsCommand = new Commands.ManagePermissions.ApplyPermissionsCommand(view);
            ShowUsersForGroupCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand(OnGetMembersCommand);
            EditRecipientCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<PermissionItem>(EditRecipient);
            ResendEmailCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand<PermissionItem>(ResendPermissionEmailCommandaa);

            // One-shot: a query runs once per pause in typing.
            _autoCompleteTimer = new Timer() { AutoReset = false };
            // Elapsed fires on a thread-pool thread, because no SynchronizingObject is set, so the
            // query it starts runs off the UI thread.
            _autoCompleteTimer.Elapsed += AutoCompleteTimer_Elapsed;
            // A single placeholder row whose full name is the please-wait text.
            _autoCompleteWaitSource = new ObservableCollection<UserItem> { new UserItem(null) { FullName = sStringCreateSharePleaseWait } };

            // Runs last, so Folder is already set when Initialize builds the copy-from list and
            // removes this folder from it.
            Initialize(syncCommonService);
        }

        private void PermissionsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only adding, removing or replacing rows re-evaluates this; changing IsExternal or
            // IsGroup on an existing row does not. Example: one external user and one external
            // group give true, and removing the user gives false.
            IsCreateExternalRecipientGroupEnabled = PermissionsList.Any(r => r.IsExternal && !r.IsGroup);
        }

        protected async void Initialize(SyncCommonService syncCommonService)
        {
            // Set first, because LoadCopyFromSources uses it on the V13 path.
            _manageApi = SoapManager.Instance.ManageApi;

            PermissionsList = new ObservableCollection<PermissionItem>();
            // Attached before any row is added, so every later change updates the external-group
            // flag.
            PermissionsList.CollectionChanged += PermissionsList_CollectionChanged;

            // The user typed in (name, e-mail, mobile) before New adds it.
            Recipient = new UserItem(null) { RecipientType = RecipientType.User };

            // The access levels the server knows (Viewer from the version that sends it, as
            // GetPermissionsList maps them), and the download and web edit rights it grants apart,
            // which new rows get (as SharedStoragesExtensions reads them back).
            IsViewerSupported = SoapManager.Instance.IsVersion_8_1_0_1500();
#pragma warning disable CS0612
            IsDownloadPermissionSupported = SoapManager.Instance.IsVersion_10_1_0_3498();
#pragma warning restore CS0612
            IsWebEditSupported = SoapManager.Instance.LoginStatusProvider.LoginFeatures.IsSupportWebEdit;
            // Built after IsViewerSupported is set, because Viewer is appended only when that flag
            // is true.
            SelectPermissionsList = new ObservableCollection<StorageAccess> { StorageAccess.Owner, StorageAccess.Author, StorageAccess.Contributor, StorageAccess.Reader };
            if (IsViewerSupported)
            {
                SelectPermissionsList.Add(StorageAccess.Viewer);
            }

            CopyPermissionsFromList = LoadCopyFromSources();
        }

        private ObservableCollection<CopyFromItem> LoadCopyFromSources()
        {
            List<CopyFromItem> items = new List<CopyFromItem>();

            // On V13 each entry also gets a DriveId parsed as a Guid from its storage URL; the
            // older handler gives only name and URL.
            if (SoapManager.Instance.IsV13)
            {
                // Result blocks until the server answers; a null response at either level gives an
                // empty list.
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
                // Drops the entry whose URL equals this folder's FileUrl, so the folder cannot be
                // offered as its own source.
                items = items.FindAll(s => !s.Url.Equals(Folder.FileUrl));
            }

            return new ObservableCollection<CopyFromItem>(items);
        }

        private void AutoCompleteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // While an existing row is being edited, typing must not trigger suggestions for it.
            if (IsRecipientEditMode) return;

            QueryRecipients(_autoCompleteQuery);
        }

        protected virtual async void Loaded(object parameter)
        {
            hasErrors = true;

            // The folder's own permissions, read as the view permissions window reads them; the
            // folder's share is then edited.
            if (!string.IsNullOrEmpty(Folder?.FileUrl))
            {
                await CopyPermissionsFrom(new CopyFromItem { Url = Folder.FileUrl });
            }
        }

        protected virtual ShareUserAutoCompleteProvider CreateAutoCompleteProvider()
        {
            // From server version 8.1.1 the provider can also suggest groups, and external groups
            // when IsSupportExternalGroups is set.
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

            // The older provider takes only exclusions. Example: internals disabled and externals
            // enabled give IsOnlyExternal true and IsOnlyInternal false.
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
                    if (string.IsNullOrWhiteSpace(AutoCompleteQuery) ||
                               AutoCompleteQuery.Length <= 1) return;

                    Recipient.FullName = AutoCompleteQuery;

                    var autoCompleteProvider = CreateAutoCompleteProvider();

                    var recipients = autoCompleteProvider.GetSuggestions(query);
                });
            });
        }
        
        /// <summary>
        /// Add Recipient from Recipient
        /// </summary>
        private void AddPermission(UserItem recipient)
        {
            // Rejects an empty name, a non-group without e-mail, and, when IsOtp is set, an
            // external recipient without a mobile number. A group with no e-mail passes the e-mail
            // check. A rejection only raises the error for Recipient so the view shows the
            // GetErrors message.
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
                Permission = Recipient.IsExternal || Recipient.IsExternalGroup ? StorageAccess.Reader : StorageAccess.Contributor,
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
            // Does nothing when no row is selected (index -1) or the index is out of range.
            if(SelectedPermissionIndex < 0 || SelectedPermissionIndex >= PermissionsList.Count) return;

            var item = this.PermissionsList[SelectedPermissionIndex];

            this.PermissionsList[SelectedPermissionIndex].Permission = permission;
            foreach (var p in PermissionsList)
            {
                // Rows whose UserId is the negation of the selected row's id get the same level.
                // Example: selecting id 7 also sets a row with id -7. For id 0, rows with id 0
                // also match.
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
            // The task is not awaited, so the command returns while the copy is still running.
            CopyPermissionsFrom(copyFromItem);
        }
        
        private bool IsUserNotShared(UserToShareExtended e)
        {
            // True unless some row matches the user by full name, ignoring case, or by UserId and
            // has a level other than NoAccess. A matching row with NoAccess still counts as not
            // shared.
            return PermissionsList.FirstOrDefault(p => ((p.UserFullname ?? "").Equals(e.Fullname, StringComparison.InvariantCultureIgnoreCase) || p.UserId == e.UserId) && p.Permission != StorageAccess.NoAccess) == null;
        }

        public void EditRecipient(PermissionItem pItem)
        {
            Recipient.UserId = pItem.UserId;
            Recipient.UserName = pItem.UserFullname;
            Recipient.FullName = pItem.UserFullname;
            Recipient.Email = pItem.Email;
            Recipient.Mobile = pItem.Mobile;
            Recipient.RecipientType = pItem.UserType;

            // Edit mode stops the auto-complete timer from querying while the loaded values are
            // shown.
            IsRecipientEditMode = true;
        }

        public void UpdateRecipient(UserItem recipient)
        {
            // Recipient takes the new values before validation, so an invalid entry stays visible
            // together with its error.
            recipient.CopyTo(Recipient);

            if (!recipient.IsValid())
            {
                errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("Recipient"));
                return;
            }
            
            // Only the first row with the same UserId is updated, and its display name is taken
            // from UserName, not FullName.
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
            // UserId 0 and User type mark a fresh, unselected recipient; GetErrors treats id 0 as
            // not chosen from suggestions.
            Recipient.UserId =0;
            Recipient.RecipientType = RecipientType.User;
            Recipient.FullName="";
            Recipient.UserName = "";
            Recipient.Email = "";
            Recipient.Mobile="";
            AutoCompleteQuery = "";
            
            // Re-raising both names makes the view call GetErrors again, so messages from the
            // discarded entry disappear.
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("PermissionsList"));
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("Recipient"));

            IsRecipientEditMode = false;
        }

        public virtual bool Validate()
        {
            var result = true;

            // A list that holds only share-initiator rows, or no rows, counts as having no
            // recipients.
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
                // Only presence is checked here; the greater-than-zero rule is reported by
                // GetErrors.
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
                // This gives a message only for an empty list, even though Validate also fails
                // when every row is the share initiator.
                if (PermissionsList.Count == 0)
                {
                    errors.Add(LocaleStrings.Instance.StringNoRecipients);
                }
            }

            if ("Recipient".Equals(propertyName))
            {
                if (Recipient == null || string.IsNullOrEmpty(Recipient.FullName) || Recipient.UserId == 0)
                {
                    // A recipient with e-mail and mobile but no name or id was typed in instead of
                    // picked, so only the select-user message is returned and the later checks are
                    // skipped.
                    if (!string.IsNullOrEmpty(Recipient.Email) && !string.IsNullOrEmpty(Recipient.Mobile))
                    {
                        errors.Add(LocaleStrings.Instance.StringPleaseSelectUser);
                        return errors;
                    }
                }

                if (!string.IsNullOrEmpty(Recipient.FullName) && !Recipient.IsGroup && string.IsNullOrEmpty(Recipient.Email))
                {
                    // A named non-group recipient without e-mail gets the e-mail message. The
                    // mobile message is checked only when this one does not apply, either for a
                    // missing mobile under OTP or for one that fails CheckMobile.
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

            // Toggling expiry re-checks the date field, so its message appears or clears with the
            // checkbox.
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

            // The quota input is bound as QuotaStr, so toggling quota re-checks that name.
            if ("IsQuota".Equals(propertyName)) errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("QuotaStr"));


            return errors;
        }
        
        #region Property Event Members

        /// <summary>
        /// Subscribers are kept in errorsChangedHandler, which every validation path in this file
        /// invokes.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { errorsChangedHandler += value; }
            remove { errorsChangedHandler -= value; }
        }

        #endregion Property Event Members

        #region ICancelableViewModel Members

        public bool IsCanCancel()
        {
            // The window can always be closed without applying changes.
            return true;
        }

        #endregion ICancelableViewModel Members
    }
}
