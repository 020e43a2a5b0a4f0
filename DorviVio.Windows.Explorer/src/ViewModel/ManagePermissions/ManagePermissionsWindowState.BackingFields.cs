/*
 * Declares the private storage behind the permissions window state: selection indexes, search and
 * size text, expiry dates, busy, loading and dirty flags, permission capability flags, tag
 * categories and copy-from choices. Until they are assigned, the numbers start at zero, the flags
 * at false and the lists at null.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        private int permissionItemIndex;
        private string maxFileSizeText;

        private string searchText;

        private long fileSizeLimit;
        private bool isEnabled;
        private DateTime createdDate;
        private DateTime expiryUpperBound;
        /// <summary>
        /// Nullable, so an unset expiry stays distinct from every date, including
        /// DateTime.MinValue, which createdDate and expiryUpperBound hold until set.
        /// </summary>
        private DateTime? expiresOn;
        private int? selectedExpiryDays;
        private bool isBusy;
        private bool isLoading;
        private bool isDirty;
        private bool isBlackListSelected;
        private bool isEnabled2;
        private long byteCount;
        private bool isAllSelected;

        private bool isFolderLoaded;
        private bool isPermissionsLoaded;
        private bool canEditWeb;
        private bool allowInherit;
        private bool isNewShare;
        private bool isValidationActive;
        private bool isFolderOwner;
        private bool canManage;
        private bool hasChanges;

        private List<TagCategoryItem> tagCategories;

        /// <summary>
        /// An ObservableCollection raises change notifications when items are added or removed,
        /// unlike the plain List used for tagCategories.
        /// </summary>
        private ObservableCollection<CopyFromItem> copyFromItems;
        private int copyFromItemIndex;
    }
}
