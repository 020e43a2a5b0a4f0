/*
 * Holds the state of a window that creates or edits a share: its files, recipients, share options,
 * OTP and SMS settings, policy flags and autocomplete lookup, all exposed as bindable properties.
 * Change notification comes from the PostSharp NotifyPropertyChanged and Fody
 * AddINotifyPropertyChangedInterface attributes, and several setters that use explicit backing
 * fields also raise notifications by hand through NotifyPropertyChangedServices. Some setters do
 * follow-up work after storing the value: setting Files calls CheckLoadSharedFileInfo and setting
 * ShareOptions calls CheckShareOptions, so assigning them does more than write a field. Mode
 * starts as Create and decides whether the create-only parts show.
 */
namespace DorviVio.Windows.Explorer.ViewModel.CreateShare {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    using DorviVio.Windows.Common;
    using DorviVio.Windows.Common.EsShare2;
    using DorviVio.Windows.Common.Interfaces.ApiClient;
    using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using DorviVio.Windows.Explorer.Providers;

    using NLog;

    using PostSharp.Patterns.Model;
    using PropertyChanged;

    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel {
        /// <summary>
        /// Static logger named after this class and shared by every instance.
        /// </summary>
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        #region Private Fileds

        private IShareApi _shareApi;

        private IDriveFilesApi _driveFilesApi;

        private IApiVersionProvider _apiVersionProvider;




        private UserItem currentUser;


        private UserItem defaultUser;

        private string defaultOtpFormat;

        private string externalRecipientText;

        private string notificationsVisibility;

        private bool supportsExternalGroups;

        /// <summary>
        /// Starts empty rather than null. OTPRegexps returns this same list instance, so callers
        /// that change the list through the property change this field.
        /// </summary>
        private List<string> otpRegexpList = new List<string>();

        private bool isAutoCompleteActive;

        private bool isPasswordRequired2;

        private UserItem editorUser;

        private string noticeText;

        private ICommand addRecipientCommand;

        private ICommand cancelCommand;

        private ICommand editCommand;

        private ICommand cancelCommand2;

        private ICommand command2;

        private ICommand command3;

        private ICommand addExternalGroupCommand;

        private ICommand command5;

        private ICommand command6;

        private ICommand command7;

        private ICommand command8;

        private ICommand command9;

        private ICommand command10;

        private ICommand command11;

        private ICommand clearRecipientsCommand;

        private ICommand autoCompleteCommand;

        private System.Timers.Timer _autoCompleteTimer = new System.Timers.Timer();

        private string autoCompleteQuery;

        private bool flag1;

        private bool flag2;

        private bool flag3;

        private Guid identifier;

        private ObservableCollection<UserItem> autoCompleteUsers;

        private bool hasErrorsState;

        private ObservableCollection<UserItem> _autoCompleteWaitSource;

        private ShareUserAutoCompleteProvider _autoCompleteProvider;

        private int _autoCompleteLoaderCount;

        protected DateTime defaultExpireAt;

        protected DateTime maxExpireAt;

        private IView view;

        #endregion

        /// <summary>
        /// Backs Mode and defaults to Create, so a new state behaves as a create window until Mode
        /// is set to Edit. That switch flips IsCreateMode, IsEditMode and
        /// IsShareTermsAndConditionsVisible.
        /// </summary>
        protected CreateShareWindowMode Mode2 { get; set; } = CreateShareWindowMode.Create;

        public CreateShareWindowMode Mode {
            get { return Mode2; }
            set { Mode2 = value; }
        }

        #region Action properties

        public ObservableCollection<StorageItem> Files {
            get => files;
            set {
                files = value;
                // The notification is raised before CheckLoadSharedFileInfo runs, so bindings see
                // the new collection first; the check then works on the collection just stored.
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(Files));
                CheckLoadSharedFileInfo();
            }
        }

        public ObservableCollection<ShareRecipientItem> Recipients {
            get => recipients;
            set {
                // AddedRecipients gets the same collection instance as recipients, so after this
                // setter both names refer to one collection.
                AddedRecipients = value;
                recipients = value;
            }
        }

        public List<ShareRecipientItem> OriginalRecipients => originalRecipients;

        /// <summary>
        /// Containing whatever in the editor
        /// </summary>
        public UserItem EditorSavedUser {
            get => currentUser;
            set {
                currentUser = value;

                //Reset additional recipient
                if (value == null || !string.IsNullOrEmpty(value.Email)) {
                    editorUser = null;
                }
            }
        }

        public ShareOptionsItem ShareOptions {
            get => shareOptions;
            set {
                shareOptions = value;
                // CheckShareOptions runs only after the field is stored, so it works on the new
                // options.
                CheckShareOptions();
            }
        }


        public UserItem SelectedUser {
            // SelectedUser is backed by the defaultUser field and raises its own change
            // notification explicitly.
            get => defaultUser;
            set {
                defaultUser = value;
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(SelectedUser));
            }
        }

        public bool IsExpiryNotRequired { get; set; }

        #endregion

        #region SMS

        public bool IsSMSEnable { get; set; }

        public bool IsOtp { get; set; }

        public bool IsOtpNotRequired { get; set; }

        public bool IsViewOnlySupported { get; set; }

        public bool IsViewOnlyEnabled { get; set; }

        public bool IsMultiAd { get; set; }

        #endregion

        public bool IsLoading { get; set; }

        /// <summary>
        /// Always the inverse of IsLoading.
        /// </summary>
        public bool IsNotLoading => !IsLoading;

        public bool IsCreateMode => Mode == CreateShareWindowMode.Create;

        public bool IsEditMode => Mode == CreateShareWindowMode.Edit;

        public bool IsRecipientEditing { get; set; }

        public bool IsNumberOfDownloadRequired { get; set; }

        public bool IsNumberOfDownloadEnabled { get; set; }

        public bool IsInternalSharingEnabled { get; set; }

        public bool IsExternalSharingEnabled { get; set; }

        public PolicyNotificationState Notifications { get; set; }

        /// <summary>
        /// Every Notifications state other than None counts as enabled.
        /// </summary>
        public bool IsNotificationsEnabled => Notifications != PolicyNotificationState.None;

        public string NotificationsVisibility => notificationsVisibility;

        public bool IsShowShareFiles { get; private set; }

        #region UI Support

        public int SelectedRecipientIndex { get; set; }

        public string OTPLabel {
            get => defaultOtpFormat;
            set {
                defaultOtpFormat = value;
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsOtp));
            }
        }

        public string ShareTermsAndConditions {
            get => externalRecipientText;
            set {
                externalRecipientText = value;
                // Raises the change for IsShareTermsAndConditionsVisible. That property is
                // computed from this text and has no setter of its own that could signal it.
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsShareTermsAndConditionsVisible));
            }
        }

        public bool IsShareTermsAndConditionsVisible {
            get {
                // Visible only when the text is non-empty and Mode is Create. For example,
                // non-empty text in Edit mode gives false, and empty text gives false in either
                // mode.
                if (!string.IsNullOrEmpty(ShareTermsAndConditions)) {
                    return Mode == CreateShareWindowMode.Create;
                }

                return false;
            }
        }

        public bool IsShareTermsAndConditionsChecked { get; set; }

        public bool IsCreateExternalRecipientGroupEnabled { get; set; }

        /// <summary>
        /// These attributes exclude the property from both notification mechanisms, so writes
        /// through the private setter raise no PropertyChanged event.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsSupportExternalGroups { get => supportsExternalGroups; private set => supportsExternalGroups = value; }

        #endregion

        public List<string> OTPRegexps => otpRegexpList;

        #region getters and properties

        /// <summary>
        /// Each of these strings is expression-bodied, so every read calls its getter method again
        /// and nothing is cached.
        /// </summary>
        private static string sStringCreateSharePleaseWait => GetPleaseWaitString();

        private static string sStringOTP => GetOtpString();

        private static string sStringDefaultOTPRegex => GetDefaultOtpRegexString();

        private static string sStringDeleteExternalRecipient => GetDeleteExternalRecipientString();

        #endregion
    }
}
