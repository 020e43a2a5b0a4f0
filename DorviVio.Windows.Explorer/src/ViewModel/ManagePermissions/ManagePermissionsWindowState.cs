namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    using DorviVio.Windows.Common;
    using DorviVio.Windows.Common.Interfaces.ApiClient;
    using DorviVio.Windows.Common.Provision;
    using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.Explorer.Providers;
    using DorviVio.Windows.Explorer.Utils;
    using DorviVio.Windows.Explorer.ViewModel.CreateShare;
    using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using GalsaRio.Common.Services;
    using NLog;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Patterns.Model;
    using PropertyChanged;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;

    /// <summary>
    /// The manage permissions window state.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static Logger Logger;

        /// <summary>
        /// The _manage API.
        /// </summary>
        private IManageApi _manageApi;

        /// <summary>
        /// The auto complete timer.
        /// </summary>
        private Timer _autoCompleteTimer;

        /// <summary>
        /// The auto complete wait source.
        /// </summary>
        private ObservableCollection<UserItem> _autoCompleteWaitSource;

        /// <summary>
        /// The auto complete provider.
        /// </summary>
        private ShareUserAutoCompleteProvider _autoCompleteProvider;

        /// <summary>
        /// The auto complete loader count.
        /// </summary>
        private int _autoCompleteLoaderCount;

        /// <summary>
        /// The view.
        /// </summary>
        public IView View;

        /// <summary>
        /// A value indicating whether the window is in edit mode.
        /// </summary>
        private bool isEditMode;

        /// <summary>
        /// Gets the string create share please wait.
        /// </summary>
        private static string sStringCreateSharePleaseWait => Application.Current.Resources["StringCreateSharePleaseWait"] as string;

        /// <summary>
        /// Gets the string manage web edit header tooltip.
        /// </summary>
        private static string sStringManageWebEditHeaderTooltip => Application.Current.Resources["StringManageWebEditHeaderTooltip"] as string;

        /// <summary>
        /// Gets or sets a value indicating whether is loading.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Gets a value indicating whether is not loading.
        /// </summary>
        public bool IsNotLoading => !this.IsLoading;

        /// <summary>
        /// Gets or sets a value indicating whether close trigger.
        /// </summary>
        public bool CloseTrigger { get; set; }

        /// <summary>
        /// Gets a value indicating whether is viewer supported.
        /// </summary>
        public bool IsViewerSupported { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is download permission supported.
        /// </summary>
        public bool IsDownloadPermissionSupported { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is web edit supported.
        /// </summary>
        public bool IsWebEditSupported { get; private set; }

        /// <summary>
        /// Gets the string manage web edit header tooltip.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string StringManageWebEditHeaderTooltip { get; }

        /// <summary>
        /// Gets or sets the select permissions list.
        /// </summary>
        public ObservableCollection<StorageAccess> SelectPermissionsList { get; set; }

        /// <summary>
        /// Gets or sets the select external permissions list.
        /// </summary>
        public ObservableCollection<StorageAccess> SelectExternalPermissionsList { get; set; }

        /// <summary>
        /// Gets or sets the select permissions index.
        /// </summary>
        public int SelectPermissionsIndex { get; set; }

        /// <summary>
        /// Gets or sets the folder.
        /// </summary>
        public FolderItem Folder { get; set; }

        /// <summary>
        /// Gets or sets the permissions list.
        /// </summary>
        public ObservableCollection<PermissionItem> PermissionsList { get; set; }

        /// <summary>
        /// Gets or sets the selected permission index.
        /// </summary>
        public int SelectedPermissionIndex { get; set; }

        /// <summary>
        /// Gets or sets the copy permissions from list.
        /// </summary>
        public ObservableCollection<CopyFromItem> CopyPermissionsFromList { get; set; }

        /// <summary>
        /// Gets or sets the copy permissions from index.
        /// </summary>
        public int CopyPermissionsFromIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is expiry.
        /// </summary>
        public bool IsExpiry { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is expiry not required.
        /// </summary>
        public bool IsExpiryNotRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is quota.
        /// </summary>
        public bool IsQuota { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is OTP required.
        /// </summary>
        public bool IsOtpRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is OTP.
        /// </summary>
        public bool IsOtp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is file size limit required.
        /// </summary>
        public bool IsFileSizeLimitRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is file size limit.
        /// </summary>
        public bool IsFileSizeLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is file size mesure MB.
        /// </summary>
        public bool IsFileSizeMesureMB { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is file size mesure GB.
        /// </summary>
        public bool IsFileSizeMesureGB { get; set; }

        /// <summary>
        /// Gets or sets the max file size.
        /// </summary>
        public long MaxFileSize
        {
            // The value is never stored here; every read recomputes it through GetFileSizeLimit,
            // so it always reflects the current state that method reads rather than a cached
            // number. Keep the getter free of side effects, because bindings and change
            // notifications may read it many times.
            get => this.GetFileSizeLimit();
            // The setter deliberately discards whatever is assigned, so writing MaxFileSize never
            // changes the limit. It exists so the property can appear where a settable property is
            // expected, such as a two-way binding. To change the limit, change the state
            // GetFileSizeLimit reads from instead.
            set { }
        }

        /// <summary>
        /// Gets or sets the max file size str.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string MaxFileSizeStr { get; set; }

        /// <summary>
        /// Gets a value indicating whether is black list.
        /// </summary>
        public bool IsBlackList => !this.IsWhiteList;

        /// <summary>
        /// Gets or sets a value indicating whether is white list.
        /// </summary>
        public bool IsWhiteList { get; set; }

        /// <summary>
        /// Gets or sets the file extensions.
        /// </summary>
        public string FileExtensions { get; set; }

        /// <summary>
        /// Gets or sets the min expire at.
        /// </summary>
        public DateTime MinExpireAt { get; set; }

        /// <summary>
        /// Gets or sets the max expire at.
        /// </summary>
        public DateTime MaxExpireAt { get; set; }

        /// <summary>
        /// Gets or sets the expire at.
        /// </summary>
        public DateTime? ExpireAt { get; set; }
    }
}
