/*
 * Gives the permissions window's view model private properties and Get/Set methods that reach its
 * state, texts and commands under alternative names. Most of them forward to one backing field or
 * to another member of the class, so writing through one name changes what the other name reports.
 * The text setters for maximum file size and quota parse user input into numbers and then raise
 * the errors-changed event so validation is read again. The autocomplete setters link typing, the
 * recipient and a timer: a new query clears suggestions and starts the timer, and choosing a
 * recipient adds a permission and stops it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Utils;
using Application = System.Windows.Application;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        #region State properties

        /// <summary>
        /// Each property in this region is a private alias for a member with another name; for
        /// example IsLoaded reads and writes IsInitialized, and IsBusy reads and writes
        /// IsRefreshing, so setting either name sets both.
        /// </summary>
        private bool IsLoaded
        {
            get { return IsInitialized; }
            set { IsInitialized = value; }
        }

        private bool IsBusy
        {
            get { return IsRefreshing; }
            set { IsRefreshing = value; }
        }

        /// <summary>
        /// IsSearching stores into IsSaveEnabled, so setting IsSearching to true also makes
        /// IsSaveEnabled read true.
        /// </summary>
        private bool IsSearching
        {
            get { return IsSaveEnabled; }
            set { IsSaveEnabled = value; }
        }

        private bool ShowAdvanced
        {
            get { return IsDirty; }
            set { IsDirty = value; }
        }

        private bool IsSharing
        {
            get { return IsCopyMode; }
            set { IsCopyMode = value; }
        }

        private ObservableCollection<StorageAccess> StorageAccesses
        {
            get { return allStorageAccesses; }
            set { allStorageAccesses = value; }
        }

        private ObservableCollection<StorageAccess> AvailableAccesses
        {
            get { return availableAccesses; }
            set { availableAccesses = value; }
        }

        /// <summary>
        /// SelectedAccessIndex is held in pendingPermissionIndex, the same int that the field list
        /// declares at the end of the class.
        /// </summary>
        private int SelectedAccessIndex
        {
            get { return pendingPermissionIndex; }
            set { pendingPermissionIndex = value; }
        }

        private FolderItem CurrentFolder
        {
            get { return currentFolder; }
            set { currentFolder = value; }
        }

        private ObservableCollection<PermissionItem> Permissions
        {
            get { return permissionItems; }
            set { permissionItems = value; }
        }

        private int SelectedPermissionIndex2
        {
            get { return permissionItemIndex; }
            set { permissionItemIndex = value; }
        }

        private ObservableCollection<CopyFromItem> CopyFromItems
        {
            get { return copyFromItems; }
            set { copyFromItems = value; }
        }

        private int SelectedCopyFromIndex
        {
            get { return copyFromItemIndex; }
            set { copyFromItemIndex = value; }
        }

        /// <summary>
        /// IsReadOnly and isPermissionsLoaded are one value, so marking the view read-only also
        /// makes isPermissionsLoaded read true.
        /// </summary>
        private bool IsReadOnly
        {
            get { return isPermissionsLoaded; }
            set { isPermissionsLoaded = value; }
        }

        private bool ShowQuota
        {
            get { return isFolderLoaded; }
            set { isFolderLoaded = value; }
        }

        private bool ShowTags
        {
            get { return canEditWeb; }
            set { canEditWeb = value; }
        }

        private bool AllowInherit
        {
            get { return allowInherit; }
            set { allowInherit = value; }
        }

        private bool IsNewShare
        {
            get { return isNewShare; }
            set { isNewShare = value; }
        }

        /// <summary>
        /// ShowCopyFrom is stored in isValidationActive, so the two flags always read the same.
        /// </summary>
        private bool ShowCopyFrom
        {
            get { return isValidationActive; }
            set { isValidationActive = value; }
        }

        private bool IsFolderOwner
        {
            get { return isFolderOwner; }
            set { isFolderOwner = value; }
        }

        private bool CanManage
        {
            get { return canManage; }
            set { canManage = value; }
        }

        private bool HasChanges
        {
            get { return hasChanges; }
            set { hasChanges = value; }
        }

        private long FileSizeLimit
        {
            get { return fileSizeLimit; }
            set { fileSizeLimit = value; }
        }

        private bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        #endregion

        #region Texts

        /// <summary>
        /// Looks the wait message up in the application's resources; the `as` cast gives null when
        /// the key is absent or holds something other than a string, so callers must cope with a
        /// null text.
        /// </summary>
        private static string GetPleaseWaitText()
        {
            return Application.Current.Resources["StringCreateSharePleaseWait"] as string;
        }

        /// <summary>
        /// Puts a fixed product label into the {0} slot of the format held in
        /// sStringManageWebEditHeaderTooltip; a null format makes string.Format throw
        /// ArgumentNullException.
        /// </summary>
        private string GetHeaderTooltip()
        {
            return string.Format(sStringManageWebEditHeaderTooltip, "MELNOLIX Share");
        }

        #endregion

        #region Accessors

        private ObservableCollection<StorageAccess> GetStorageAccesses()
        {
            return StorageAccesses;
        }

        private void SetStorageAccesses(ObservableCollection<StorageAccess> value)
        {
            StorageAccesses = value;
        }

        private ObservableCollection<StorageAccess> GetAvailableAccesses()
        {
            return AvailableAccesses;
        }

        private void SetAvailableAccesses(ObservableCollection<StorageAccess> value)
        {
            AvailableAccesses = value;
        }

        private FolderItem GetCurrentFolder()
        {
            return CurrentFolder;
        }

        private void SetCurrentFolder(FolderItem value)
        {
            CurrentFolder = value;
        }

        private ObservableCollection<PermissionItem> GetPermissions()
        {
            return Permissions;
        }

        private void SetPermissions(ObservableCollection<PermissionItem> value)
        {
            Permissions = value;
        }

        private ObservableCollection<CopyFromItem> GetCopyFromItems()
        {
            return CopyFromItems;
        }

        private void SetCopyFromItems(ObservableCollection<CopyFromItem> value)
        {
            CopyFromItems = value;
        }

        private long GetFileSizeLimit()
        {
            return FileSizeLimit;
        }

        private void SetFileSizeLimit(long value)
        {
            FileSizeLimit = value;
        }

        /// <summary>
        /// A stored 0 shows as "0" rather than an empty box, unlike GetQuotaText, which returns
        /// null when there is no quota.
        /// </summary>
        private string GetMaxFileSizeText()
        {
            return MaxFileSize.ToString();
        }

        private void SetMaxFileSizeText(string value)
        {
            // Null and empty input both reset the limit to 0, so clearing the box counts as no
            // limit entered.
            if (string.IsNullOrEmpty(value))
            {
                MaxFileSize = 0L;
            }
            else
            {
                long size = 0L;
                // TryParse decides the stored value: "2048" stores 2048, while "12abc" and
                // "99999999999999999999" (too large for long) both fail and store 0, the same as
                // empty input.
                if (long.TryParse(value, out size))
                {
                    MaxFileSize = size;
                }
                else
                {
                    MaxFileSize = 0L;
                }
            }
            // The event fires on every call, even when MaxFileSize did not change, so the binding
            // checks the "MaxFileSizeStr" errors again; it only fires when a handler is attached.
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("MaxFileSizeStr"));
        }

        private string GetShareName()
        {
            return Title;
        }

        private void SetShareName(string value)
        {
            Title = value;
        }

        private int? GetDefaultQuota()
        {
            return SelectedIndex;
        }

        private void SetDefaultQuota(int? value)
        {
            SelectedIndex = value;
        }

        /// <summary>
        /// An unset quota returns null rather than "0", so SetQuotaText("") followed by
        /// GetQuotaText() gives null again.
        /// </summary>
        private string GetQuotaText()
        {
            if (!Quota.HasValue)
            {
                return null;
            }
            return Quota.Value.ToString();
        }

        private void SetQuotaText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Unlike the file-size setter, empty input leaves the quota null rather than zero.
                Quota = null;
            }
            else
            {
                int quota;
                // "50" stores 50, " 50 " also stores 50 because the default style allows
                // surrounding whitespace, "-3" stores -3, and "3000000000" overflows int, fails,
                // and leaves the quota null.
                if (int.TryParse(value, out quota))
                {
                    Quota = quota;
                }
                else
                {
                    Quota = null;
                }
            }
            // Raised after every change, including a failed parse, so validation for "QuotaStr"
            // always sees the latest Quota.
            errorsChangedHandler?.Invoke(this, new DataErrorsChangedEventArgs("QuotaStr"));
        }

        private long GetCapacityUsedBytes()
        {
            return ByteCount;
        }

        private void SetCapacityUsedBytes(long value)
        {
            ByteCount = value;
        }

        private string GetCapacityUsedText()
        {
            return FSUtil.FormatSize(CapacityUsed);
        }

        private string GetStatusText()
        {
            return ShareUrl;
        }

        private void SetStatusText(string value)
        {
            ShareUrl = value;
        }

        private List<TagCategoryItem> GetTagCategories()
        {
            return TagCategories;
        }

        private void SetTagCategories(List<TagCategoryItem> value)
        {
            TagCategories = value;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each Get/Set pair in this region maps to a command property with a different name; for
        /// example GetSaveCommand returns AddUserCommand, while GetRemovePermissionCommand returns
        /// SaveCommand, so changing one command means following this mapping.
        /// </summary>
        private ICommand GetSaveCommand()
        {
            return AddUserCommand;
        }

        private void SetSaveCommand(ICommand value)
        {
            AddUserCommand = value;
        }

        private ICommand GetCancelCommand()
        {
            return RemoveUserCommand;
        }

        private void SetCancelCommand(ICommand value)
        {
            RemoveUserCommand = value;
        }

        private ICommand GetAddPermissionCommand()
        {
            return SearchCommand;
        }

        private void SetAddPermissionCommand(ICommand value)
        {
            SearchCommand = value;
        }

        private ICommand GetRemovePermissionCommand()
        {
            return SaveCommand;
        }

        private void SetRemovePermissionCommand(ICommand value)
        {
            SaveCommand = value;
        }

        private ICommand GetAddCopyFromCommand()
        {
            return CancelCommand;
        }

        private void SetAddCopyFromCommand(ICommand value)
        {
            CancelCommand = value;
        }

        private ICommand GetRemoveCopyFromCommand()
        {
            return ClearRecipientCommand;
        }

        private void SetRemoveCopyFromCommand(ICommand value)
        {
            ClearRecipientCommand = value;
        }

        private ICommand GetAddTagCommand()
        {
            return ApplyCommand;
        }

        private void SetAddTagCommand(ICommand value)
        {
            ApplyCommand = value;
        }

        private ICommand GetRemoveTagCommand()
        {
            return DeleteCommand;
        }

        private void SetRemoveTagCommand(ICommand value)
        {
            DeleteCommand = value;
        }

        /// <summary>
        /// Only this pair uses the same name on both sides.
        /// </summary>
        private ICommand GetRefreshCommand()
        {
            return RefreshCommand;
        }

        private void SetRefreshCommand(ICommand value)
        {
            RefreshCommand = value;
        }

        private ICommand GetBrowseCommand()
        {
            return ShowTagsCommand;
        }

        private void SetBrowseCommand(ICommand value)
        {
            ShowTagsCommand = value;
        }

        #endregion

        #region Autocomplete

        private string GetAutoCompleteQuery()
        {
            return _autoCompleteQuery;
        }

        /// <summary>
        /// Each new query follows the same order: store the text, copy it into the recipient, clear
        /// the suggestions, then start the timer.
        /// </summary>
        private void SetAutoCompleteQuery(string value)
        {
            _autoCompleteQuery = value;
            // Recipient must be non-null here; its name follows the typed text.
            Recipient.FullName = value;
            // UserId is reset to 0, so a recipient chosen earlier is no longer tied to the text
            // once the user types again.
            Recipient.UserId = 0;
            // A new empty collection replaces the old suggestions, so stale matches for the
            // previous text are not offered.
            AutoCompleteSource = new ObservableCollection<UserItem>();
            // The timer keeps running until SetRecipient stops it.
            _autoCompleteTimer.Start();
        }

        private UserItem GetRecipient()
        {
            return _recipient;
        }

        private void SetRecipient(UserItem value)
        {
            _recipient = value;
            // AddPermission reads the Recipient property rather than the value passed in; if it
            // throws, the timer is left running because the Stop call comes after it.
            AddPermission(Recipient);
            // Stopping after the choice keeps a pending tick from acting on the query once a
            // recipient has been picked.
            _autoCompleteTimer.Stop();
        }

        /// <summary>
        /// The suggestion list is read from Users, and SetAutoCompleteSource writes the same
        /// member, so both methods share one collection.
        /// </summary>
        private ObservableCollection<UserItem> GetAutoCompleteSource()
        {
            return Users;
        }

        private void SetAutoCompleteSource(ObservableCollection<UserItem> value)
        {
            Users = value;
        }

        #endregion

        // Backing members the pieces of this class read and write (declared nowhere else).
        private bool IsCopyMode;
        private bool IsDirty;
        private bool IsInitialized;
        private bool IsRefreshing;
        private bool IsSaveEnabled;
        /// <summary>
        /// allStorageAccesses backs StorageAccesses and availableAccesses backs AvailableAccesses;
        /// their setters replace the whole collection reference rather than changing items in
        /// place.
        /// </summary>
        private ObservableCollection<StorageAccess> allStorageAccesses;
        private ObservableCollection<StorageAccess> availableAccesses;
        private FolderItem currentFolder;
        /// <summary>
        /// As an int field it starts at 0, which is also the first item's index, so a fresh
        /// instance cannot be told apart from a choice of the first entry.
        /// </summary>
        private int pendingPermissionIndex;
        private ObservableCollection<PermissionItem> permissionItems;
    }
}
