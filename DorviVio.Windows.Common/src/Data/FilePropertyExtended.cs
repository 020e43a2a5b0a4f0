/*
 * Turns share records from several sources into one FileProperty-based type that can be grouped,
 * shown and deduplicated. Each constructor copies the fields of one source shape: the EsShare or
 * EsShare2 FileProperty, or the OpenApi shared-in, shared-in sub-item and shared-out models. Along
 * the way it converts dates to local time where needed and maps the source enums onto both the
 * EsShare and the EsShare2 enums. GroupChar is derived from the owner display name at
 * construction, and OwnerName, _IsFolder and _IsExternal read the string-typed base fields. The
 * comparer classes supply equality and hashing by owner name, share id or link for hash-based
 * deduplication.
 */
using System;
using System.Collections.Generic;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsShare2;
using FileProperty = DorviVio.Windows.Common.EsShare.FileProperty;
using FileProperty2 = DorviVio.Windows.Common.EsShare2.FileProperty;
using ShareMode = DorviVio.Windows.Common.EsShare.ShareMode;
using ShareViewSupportStatus = DorviVio.Windows.Common.EsShare.ViewSupportStatus;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;
using ShareRecipientType = DorviVio.Windows.Common.EsShare2.ShareRecipientType;
using ViewSupportStatus = DorviVio.Windows.Common.EsShare2.ViewSupportStatus;

namespace DorviVio.Windows.Common.Data
{
    public class FilePropertyExtended : FileProperty
    {
        /// <summary>
        /// Every constructor sets this to the first character of the owner display name, except the
        /// SharedInSubItemModel one, which leaves it at '\0'.
        /// </summary>
        private char fGroupChar;
        public char GroupChar
        {
            get { return fGroupChar; }
            set { fGroupChar = value; }
        }

        /// <summary>
        /// IsCached, SavePath and Redownload are reset by every constructor, the copy constructors
        /// included, so they never carry over from a source record.
        /// </summary>
        private bool fIsCached;
        public bool IsCached
        {
            get { return fIsCached; }
            set { fIsCached = value; }
        }

        public bool IsChecked { get; set; }

        private string fSavePath = string.Empty;
        public string SavePath
        {
            get { return fSavePath; }
            set { fSavePath = value; }
        }

        private bool fRedownload;
        public bool Redownload
        {
            get { return fRedownload; }
            set { fRedownload = value; }
        }
        
        /// <summary>
        /// No constructor sets this flag, so it starts false.
        /// </summary>
        private bool fIsRecipient;

        public bool _IsRecipient
        {
            get { return fIsRecipient; }
            set { fIsRecipient = value; }
        }

        /// <summary>
        /// Returns ownerFullName when it has text, otherwise owner, which may itself be null or
        /// empty.
        /// </summary>
        public string OwnerName
        {
            get
            {
                if (!string.IsNullOrEmpty(ownerFullName))
                    return ownerFullName;

                return owner;
            }
        }

        /// <summary>
        /// The isFolder comparison ignores case, so "True" from bool.ToString and "true" both read
        /// as true. A null isFolder throws on ToLower. The setter always writes lower-case text.
        /// </summary>
        public bool _IsFolder
        {
            get { return (isFolder.ToLower()=="true"); }
            set { isFolder = (value == true) ? "true" : "false"; }
        }

        /// <summary>
        /// Uses the same string mapping as _IsFolder, applied to isExternal. The shared-out
        /// constructor stores "True" or "False" and the shared-in one stores "false", and both read
        /// back correctly here.
        /// </summary>
        public bool _IsExternal
        {
            get { return (isExternal.ToLower() == "true"); }
            set { isExternal = (value == true) ? "true" : "false"; }
        }

        public int ErrorCount { get; set; }

        public ShareRecipientType RecipientType { get; set; }

        public NotificationState NotificationState { get; set; }

        public ViewSupportStatus ViewSupportStatus { get; set; }
        
        /// <summary>
        /// String conversion yields the owner's display name, not the file name.
        /// </summary>
        public override string ToString()
        {
            return OwnerName;
        }

        /// <summary>
        /// Fills the record with "..." text, -1 ids and sizes, DateTime.MinValue dates and isFolder
        /// "True", so a new instance reads as a folder whose owner is "...".
        /// </summary>
        public FilePropertyExtended()
        {
            expire_at = DateTime.MinValue;
            file_modified = DateTime.MinValue;
            file_name = "...";
            file_size = -1;
            folderId = -1;
            isExternal = "...";
            isFolder = "True";
            link = "...";
            mobileNumber = "...";
            owner = "...";
            owner_id = -1;
            recipientId = -1;
            recipientNumber = "...";
            ownerFullName = "...";
            // ownerFullName is "..." at this point, so GroupChar becomes '.'.
            GroupChar = ownerFullName.ToUpper()[0];
            share_id = "...";
            shared_at = DateTime.MinValue;
            shareGroup = Guid.Empty;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            groupName = string.Empty;
            groupMembers = 0;
        }

        /// <summary>
        /// Copies an EsShare FileProperty field by field; passing another FilePropertyExtended
        /// copies its share data but not its local flags.
        /// </summary>
        public FilePropertyExtended(FileProperty file)
        {
            // ToLocalTime applies only when the argument's runtime type is exactly FileProperty.
            // For a subclass such as FilePropertyExtended the value is taken as is, so re-wrapping
            // one does not convert it a second time.
            expire_at = file.GetType().Equals(typeof(FileProperty)) ? file.expire_at.ToLocalTime() : file.expire_at;
            file_modified = file.file_modified;
            file_name = file.file_name;
            file_size = file.file_size;
            folderId = file.folderId;
            isExternal = file.isExternal;
            isFolder = file.isFolder;
            link = file.link;
            mobileNumber = file.mobileNumber;
            owner = file.owner;
            ownerEmail = file.ownerEmail;
            owner_id = file.owner_id;
            // Falls back to owner when the source has no full name. GroupChar below needs this
            // text to be non-empty: indexing [0] on an empty string throws
            // IndexOutOfRangeException, and a null string throws on ToUpper.
            ownerFullName = (string.IsNullOrEmpty(file.ownerFullName)) ? file.owner : file.ownerFullName;
            recipientId = file.recipientId;
            recipientNumber = file.recipientNumber;
            GroupChar = ownerFullName.ToUpper()[0];
            share_id = file.share_id;
            shared_at = file.shared_at;
            noExpiry = file.noExpiry;
            shareGroup = file.shareGroup;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            groupName = file.groupName;
            groupMembers = file.groupMembers;
            mode = file.mode;
            notifications = file.notifications;
            numberOfDownload = file.numberOfDownload;
            remainingDownloads = file.remainingDownloads;
        }

        /// <summary>
        /// Does the same copy for the EsShare2 record, which also carries a notification state, a
        /// view support status and a recipient type that go into this class's own properties.
        /// </summary>
        public FilePropertyExtended(FileProperty2 item)
        {
            // Compares the EsShare2 instance's runtime type with the EsShare FileProperty type, so
            // ToLocalTime applies only when they match; otherwise expire_at is copied unchanged.
            expire_at = item.GetType().Equals(typeof(FileProperty)) ? item.expire_at.ToLocalTime() : item.expire_at;
            file_modified = item.file_modified;
            file_name = item.file_name;
            file_size = item.file_size;
            folderId = item.folderId;
            isExternal = item.isExternal;
            isFolder = item.isFolder;
            link = item.link;
            mobileNumber = item.mobileNumber;
            owner = item.owner;
            ownerEmail = item.ownerEmail;
            owner_id = item.owner_id;
            ownerFullName = string.IsNullOrEmpty(item.ownerFullName) ? item.owner : item.ownerFullName;
            recipientId = item.recipientId;
            recipientNumber = item.recipientNumber;
            GroupChar = ownerFullName.ToUpper()[0];
            share_id = item.share_id;
            shared_at = item.shared_at;
            noExpiry = item.noExpiry;
            shareGroup = item.shareGroup;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            groupName = item.groupName;
            groupMembers = item.groupMembers;
            // An enum cast, so each EsShare2 mode becomes the EsShare ShareMode member with the
            // same underlying number.
            mode = (ShareMode)item.mode;
            notifications = item.notifications;
            NotificationState = item.notificationState;
            ViewSupportStatus = item.viewSupportStatus;
            RecipientType = item.recipientType;
            numberOfDownload = item.numberOfDownload;
            remainingDownloads = item.remainingDownloads;
        }

        /// <summary>
        /// Converts a SharedInItem object to a FilePropertyExtended object.
        /// </summary>
        /// <param name="item">SharedInItem to be converted</param>
        public FilePropertyExtended(SharedInItemModel item)
        {
            // A missing expiry becomes DateTime.MaxValue here, whereas the shared-out constructor
            // uses DateTime.MinValue.
            expire_at = item.ExpireAt == null? DateTime.MaxValue : item.ExpireAt.Value.LocalDateTime;
            file_modified = item.Modified.LocalDateTime;
            file_name = item.Name;
            file_size = item.Size;
            // Lower-casing bool.ToString stores "true" or "false", the same form the _IsFolder
            // setter writes.
            isFolder = item.IsDirectory.ToString().ToLower();
            isExternal = false.ToString().ToLower();
            link = item.Url;
            owner = item.OwnerName;
            ownerEmail = item.OwnerEmail;
            ownerFullName = item.OwnerName;
            // Takes OwnerName's first character as is, without upper-casing it; an empty or null
            // OwnerName throws here.
            GroupChar = item.OwnerName[0];
            // Sets both the typed ShareId and its string form share_id, which
            // FilePropertyExtendedComparerByShareID compares.
            ShareId = item.ShareId;
            share_id = item.ShareId.ToString();
            shared_at = item.Created.LocalDateTime;
            noExpiry = item.NoExpiry;
            shareGroup = item.ShareGroup;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;

            // Copy mode maps to ShareAsFile and any other mode maps to ShareAsDrive.
            mode = item.Mode == SharedInItemModelMode.Copy ? ShareMode.ShareAsFile : ShareMode.ShareAsDrive;
            // Maps the preview status into the EsShare base field: _0 gives NotSupported, _1 gives
            // ConvertAndView and any other value gives ViewAsIs. The mapping is repeated below for
            // the EsShare2 property, so the two agree.
            viewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                                    ? ShareViewSupportStatus.NotSupported
                                    : (item.FileViewSupportStatus ==
                                       BaseDriveItemPreviewModelFileViewSupportStatus._1
                                           ? ShareViewSupportStatus.ConvertAndView
                                           : ShareViewSupportStatus.ViewAsIs);

            ViewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                                    ? ViewSupportStatus.NotSupported
                                    : (item.FileViewSupportStatus ==
                                       BaseDriveItemPreviewModelFileViewSupportStatus._1
                                           ? ViewSupportStatus.ConvertAndView
                                           : ViewSupportStatus.ViewAsIs);
        }

        /// <summary>
        /// Converts a SharedInSubItem object to a FilePropertyExtended object.
        /// </summary>
        /// <param name="item">SharedInSubItem to be converted</param>
        public FilePropertyExtended(SharedInSubItemModel item)
        {
            // Only file-level fields are set here; owner, share_id, expire_at and GroupChar are
            // not assigned.
            file_modified = item.Modified.LocalDateTime;
            file_name = item.Name;
            file_size = item.Size;
            isFolder = item.IsDirectory.ToString().ToLower();
            isExternal = false.ToString().ToLower();
            link = item.Url;
            // The item's own name serves as the display name, so OwnerName and ToString return the
            // file or folder name.
            ownerFullName = item.Name;
            shared_at = item.Created.LocalDateTime;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;

            // Only the EsShare field is mapped here; the EsShare2 ViewSupportStatus property keeps
            // its default value.
            viewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                                    ? ShareViewSupportStatus.NotSupported
                                    : (item.FileViewSupportStatus ==
                                       BaseDriveItemPreviewModelFileViewSupportStatus._1
                                           ? ShareViewSupportStatus.ConvertAndView
                                           : ShareViewSupportStatus.ViewAsIs);
        }

        /// <summary>
        /// Converts a SharedOutItem object to a FilePropertyExtended object.
        /// </summary>
        /// <param name="item">SharedOutItem to be converted</param>
        public FilePropertyExtended(SharedOutItemModel item)
        {
            // Dates are converted to local time, as for shared-in items.
            expire_at = item.ExpireAt.HasValue ? item.ExpireAt.GetValueOrDefault().LocalDateTime : DateTime.MinValue;
            file_modified = item.Modified.LocalDateTime;
            file_name = item.Name;
            file_size = item.Size;
            // A recipient counts as external when its type is External or VirtualUser.
            // bool.ToString stores a capitalised "True" or "False", which _IsExternal reads
            // case-insensitively.
            isExternal =
                (item.Recipient.Type == RecipientModelType.External ||
                 item.Recipient.Type == RecipientModelType.VirtualUser).ToString();
            // This value is not lower-cased, unlike in the shared-in constructors; _IsFolder
            // ignores case when reading it.
            isFolder = item.IsDirectory.ToString();
            link = item.Url;
            mobileNumber = item.Recipient.Mobile;
            // For shared-out rows the owner fields describe the recipient, so OwnerName, GroupChar
            // and ToString show who the item was shared with.
            owner = item.Recipient.Name;
            ownerEmail = item.Recipient.Email;
            owner_id = item.Recipient.Id;
            // Falls back to the email when the recipient has no name; GroupChar then becomes the
            // email's first character, upper-cased.
            ownerFullName = string.IsNullOrEmpty(item.Recipient.Name) ? item.Recipient.Email : item.Recipient.Name;
            recipientId = item.Recipient.Id;
            recipientNumber = item.Recipient.Mobile;
            GroupChar = ownerFullName.ToUpper()[0];
            share_id = item.ShareId.ToString();
            shared_at = item.SharedAt.LocalDateTime;
            noExpiry = item.NoExpiry;
            shareGroup = item.ShareGroup;
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;

            mode = item.Mode == SharedOutItemModelMode.Copy ? ShareMode.ShareAsFile : ShareMode.ShareAsDrive;
            // notifications is false only for None; Pending and Sent both give true.
            notifications = item.NotificationState == SharedOutItemModelNotificationState.None ? false : true;
            // None and Pending map to their namesakes, and every other state maps to Sent.
            NotificationState = item.NotificationState == SharedOutItemModelNotificationState.None
                                    ? NotificationState.None
                                    : (item.NotificationState == SharedOutItemModelNotificationState.Pending
                                           ? NotificationState.Pending
                                           : NotificationState.Sent);

            ViewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                                    ? ViewSupportStatus.NotSupported
                                    : (item.FileViewSupportStatus ==
                                       BaseDriveItemPreviewModelFileViewSupportStatus._1
                                           ? ViewSupportStatus.ConvertAndView
                                           : ViewSupportStatus.ViewAsIs);
            // Registered and VirtualUser map to Registered and everything else to External. A
            // VirtualUser therefore counts as Registered here while isExternal above is "True".
            RecipientType = item.Recipient.Type == RecipientModelType.Registered ||
                           item.Recipient.Type == RecipientModelType.VirtualUser
                                ? ShareRecipientType.Registered
                                : ShareRecipientType.External;
            numberOfDownload = item.NumberOfDownload;
            remainingDownloads = item.RemainingDownloads;
        }
    }

    /// <summary>
    /// Equality and hash both use ownerFullName with ordinal, case-sensitive comparison, the same
    /// rule as FilePropertyExtendedComparerByOwnerFullname.
    /// </summary>
    public class FilePropertyExtendedComparerByOwnerId : IEqualityComparer<FilePropertyExtended>
    {
        #region IEqualityComparer<File> Members
        public bool Equals(FilePropertyExtended file1, FilePropertyExtended file2)
        {
            // Throws NullReferenceException when file1's ownerFullName is null; a null value on
            // file2 simply compares unequal.
            return (file1.ownerFullName.Equals(file2.ownerFullName));
        }

        public int GetHashCode(FilePropertyExtended item)
        {
            return (item.ownerFullName.GetHashCode());
        }
        #endregion
    }

    /// <summary>
    /// The comparison is ordinal, so rows with ownerFullName "AB" and "ab" stay distinct.
    /// </summary>
    public class FilePropertyExtendedComparerByOwnerFullname : IEqualityComparer<FilePropertyExtended>
    {
        #region IEqualityComparer<File> Members
        public bool Equals(FilePropertyExtended file1, FilePropertyExtended file2)
        {
            return (file1.ownerFullName.Equals(file2.ownerFullName));
        }

        public int GetHashCode(FilePropertyExtended item)
        {
            return (item.ownerFullName.GetHashCode());
        }
        #endregion
    }

    /// <summary>
    /// Equality and hash use the string share_id with ordinal comparison; a null share_id on file1
    /// or in GetHashCode throws.
    /// </summary>
    public class FilePropertyExtendedComparerByShareID : IEqualityComparer<FilePropertyExtended>
    {
        #region IEqualityComparer<File> Members
        public bool Equals(FilePropertyExtended file1, FilePropertyExtended file2)
        {
            return (file1.share_id.Equals(file2.share_id));
        }

        public int GetHashCode(FilePropertyExtended item)
        {
            return (item.share_id.GetHashCode());
        }
        #endregion
    }

    public class FilePropertyExtendedComparerByLink : IEqualityComparer<FilePropertyExtended>
    {
        #region IEqualityComparer<File> Members
        public bool Equals(FilePropertyExtended file1, FilePropertyExtended file2)
        {
            // Like the hash below, equality ignores case, so links differing only in case fall
            // into the same bucket of a hash-based set.
            return (file1.link.Equals(file2.link, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// StringComparer.GetHashCode throws ArgumentNullException for a null link. Both results
        /// depend on the thread's current culture.
        /// </summary>
        public int GetHashCode(FilePropertyExtended item)
        {
            return (StringComparer.CurrentCultureIgnoreCase.GetHashCode(item.link));
        }
        #endregion
    }
}
