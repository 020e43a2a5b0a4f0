/*
 * Holds the quota, auto-delete, capacity, recipient auto-complete and command state that the
 * permissions window binds to, as one part of a partial view-model class. Every property here
 * simply reads or writes its backing field with no checks or side effects, so any validation,
 * loading or change notification happens outside these accessors. Values are taken as given:
 * setting one property never updates a related one, such as Quota and QuotaStr.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using GalsaRio.Log;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        #region Properties
        #region Private
        /// <summary>
        /// Null means no quota value is held; it is kept apart from the text in _quotaStr, so
        /// changing one leaves the other as it was.
        /// </summary>
        private int? _quota;
        private string _quotaStr;
        private bool _isAutoDelete;
        /// <summary>
        /// Starts false, so the auto-delete option begins disabled until a caller turns it on.
        /// </summary>
        private bool _isAutoDeleteEnabled = false;
        /// <summary>
        /// Internal recipients start enabled and external ones disabled (_isExternalsEnabled
        /// defaults to false).
        /// </summary>
        private bool _isInternalsEnabled = true;
        private bool _isExternalsEnabled;
        #endregion

        #region Public
        public int? Quota
        {
            get => _quota;
            set => _quota = value;
        }

        /// <summary>
        /// Both attributes opt QuotaStr out of the automatic property-change notification that the
        /// PropertyChanged and PostSharp libraries would otherwise add.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string QuotaStr { get => _quotaStr; set => _quotaStr = value; }
        public bool IsAutoDelete { get => _isAutoDelete; set => _isAutoDelete = value; }
        public bool IsAutoDeleteEnabled { get => _isAutoDeleteEnabled; set => _isAutoDeleteEnabled = value; }
        public bool IsInternalsEnabled { get => _isInternalsEnabled; set => _isInternalsEnabled = value; }
        public bool IsExternalsEnabled { get => _isExternalsEnabled; set => _isExternalsEnabled = value; }

        #endregion
        #endregion

        #region Capacity
        #region Private
        private long _capacityUsed;
        private string _capacityUsedStr;
        private bool _isCapacityUsedLoaded;
        private string _warnForManageFolderApprovalRequest;
        private List<TagCategoryItem> _documentTagCategories;
        private bool _isSupportExternalGroups;
        #endregion

        #region Public
        public long CapacityUsed
        {
            get => _capacityUsed;
            set => _capacityUsed = value;
        }

        /// <summary>
        /// This property has no setter, so only code in this class can change its value, by writing
        /// _capacityUsedStr.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string CapacityUsedStr => _capacityUsedStr;

        public string WarningManageFolderApprovalRequest
        {
            get => _warnForManageFolderApprovalRequest;
            set => _warnForManageFolderApprovalRequest = value;
        }

        /// <summary>
        /// True for any non-null warning, including an empty string: "" gives true, and only null
        /// gives false.
        /// </summary>
        public bool IsWarningManageFolderApprovalRequest => WarningManageFolderApprovalRequest != null;

        public List<TagCategoryItem> DocumentTagCategories
        {
            get => _documentTagCategories;
            set => _documentTagCategories = value;
        }

        public bool IsSupportExternalGroups { get => _isSupportExternalGroups; set => _isSupportExternalGroups = value; }
        public bool IsCreateExternalRecipientGroupEnabled { get; set; }
        /// <summary>
        /// Reports whether the used capacity has been loaded; CapacityUsed itself reads as 0 until
        /// it is set.
        /// </summary>
        public bool IsCapacityUsedLoaded { get => _isCapacityUsedLoaded; set => _isCapacityUsedLoaded = value; }
        #endregion
        #endregion

        #region Commands

        #region Public

        /// <summary>
        /// Each command has a private setter, so only this class can assign it; until then it reads
        /// as null.
        /// </summary>
        public ICommand LoadedCommand { get; private set; }
        public ICommand AddPermissionCommand { get; private set; }
        public ICommand UpdateRecipientCommand { get; private set; }
        public ICommand CancelRecipientCommand { get; private set; }
        public ICommand ChangePermissionCommand { get; private set; }
        public ICommand CopyPermissionsFromCommand { get; private set; }
        public ICommand ApplyPermissionsCommand { get; private set; }
        public ICommand ShowUsersForGroupCommand { get; private set; }
        public ICommand EditRecipientCommand { get; private set; }
        public ICommand ResendEmailCommand { get; private set; }

        #endregion

        #endregion

        #region Recipient
        #region Private
        private string _autoCompleteQuery;
        private UserItem _recipient;
        private bool _isRecipientEditMode;
        private bool _isAutoCompleteLoading;
        private bool _isShowAutoComplete;
        private bool _isAutoCompleteFocused;
        private bool _isDocumentTagsSupported;
        /// <summary>
        /// Guid.Empty until set.
        /// </summary>
        private Guid _driveId;
        private ObservableCollection<UserItem> _autoCompleteSource;
        #endregion

        #region Public
        public string AutoCompleteQuery
        {
            get => _autoCompleteQuery;
            set
            {
                _autoCompleteQuery = value;
            }
        }

        public UserItem Recipient
        {
            get => _recipient;
            set
            {
                _recipient = value;
            }
        }

        public bool IsRecipientEditMode { get => _isRecipientEditMode; set => _isRecipientEditMode = value; }

        /// <summary>
        /// Only this class can change the loading flag; bindings can read it but not write it.
        /// </summary>
        public bool IsAutoCompleteLoading { get => _isAutoCompleteLoading; private set => _isAutoCompleteLoading = value; }
        public bool IsShowAutoComplete { get => _isShowAutoComplete; set => _isShowAutoComplete = value; }
        public bool IsAutoCompleteFocused { get => _isAutoCompleteFocused; set => _isAutoCompleteFocused = value; }
        public bool IsDocumentTagsSupported { get => _isDocumentTagsSupported; private set => _isDocumentTagsSupported = value; }
        public Guid DriveId { get => _driveId; set => _driveId = value; }
        /// <summary>
        /// The private setter stops outside code from swapping in a new collection, but it can
        /// still add or remove items in the existing one.
        /// </summary>
        public ObservableCollection<UserItem> AutoCompleteSource { get => _autoCompleteSource; private set => _autoCompleteSource = value; }
        #endregion
        #endregion

        #region INotifyDataErrorInfo

        #region Public
        /// <summary>
        /// Reports the class's hasErrors field as the INotifyDataErrorInfo result that bindings
        /// read to decide whether to show validation errors.
        /// </summary>
        public bool HasErrors => hasErrors;
        #endregion

        #endregion
    }
}
