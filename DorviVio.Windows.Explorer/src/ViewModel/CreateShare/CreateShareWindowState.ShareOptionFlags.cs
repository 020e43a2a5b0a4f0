/*
 * Holds the bindable state of the share-creation window: commands, title, description, the files
 * and recipients being shared, and a set of share and password options. Most option properties are
 * thin wrappers over public fields, so writing either the field or the property changes the same
 * value. The class carries PostSharp's NotifyPropertyChanged aspect and declares
 * INotifyDataErrorInfo plus the wait, cancel and cancel-edit view model interfaces.
 */
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf;
using GalsaRio.Log;
using PostSharp.Patterns.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    [NotifyPropertyChanged]
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
    {
        CreateShareWindowMode mode = CreateShareWindowMode.Create;



        public RelayCommand AddFileCommand { get; set; }
        public RelayCommand RemoveFileCommand { get; set; }

        public RelayCommand AddRecipientsCommand { get; set; }

        public ICommand ShareCommand { get; set; }

        /// <summary>
        /// True when Error is null, empty or only whitespace, so Error = " " still counts as valid.
        /// </summary>
        public bool IsValid => string.IsNullOrWhiteSpace(Error);

        public string Error { get; set; }



        public string Title { get; set; }

        /// <summary>
        /// Created empty when the state is constructed, so the list can be bound before any file is
        /// added.
        /// </summary>
        public ObservableCollection<StorageItem> files = new();

        public ObservableCollection<ShareRecipientItem> recipients = new();


        /// <summary>
        /// A plain List rather than an ObservableCollection, so changing it raises no
        /// collection-change notification, unlike recipients.
        /// </summary>
        public List<ShareRecipientItem> originalRecipients = new();

        /// <summary>
        /// Reads and writes the currentUser field.
        /// </summary>
        public UserItem CustomizeRecipients { get => currentUser; set => currentUser = value; }

        public string TransferModeOptions { get; set; }

        public string ExpirationDateOptions { get; set; }

        public string Description { get; set; }

        public ShareOptionsItem shareOptions;

        /// <summary>
        /// Reads and writes the defaultUser field.
        /// </summary>
        public UserItem AccessDenyUserWhenAllowEmail { get => defaultUser; set => defaultUser = value; }

        public bool isBusy = true;
        /// <summary>
        /// Stored in isBusy, so it starts true and any write to isBusy changes it too.
        /// </summary>
        public bool IsNotifyCollaborators { get => isBusy; set => isBusy = value; }

        public bool isReadOnly = true;
        public bool IsFollowOrganizationSetting { get => isReadOnly; set => isReadOnly = value; }

        public bool isInitialized = true;
        /// <summary>
        /// The password rule flags below all start true, so a new state reports every rule as met
        /// before a password is checked.
        /// </summary>
        public bool IsStrongPassword { get => isInitialized; set => isInitialized = value; }

        public bool canSave = true;
        public bool IsStrongPasswordValid { get => canSave; set => canSave = value; }

        public bool isExpiryEnabled = true;
        public bool HasSpecialCharacters { get => isExpiryEnabled; set => isExpiryEnabled = value; }

        public bool isPasswordRequired = true;
        public bool HasUppercaseAndLowercase { get => isPasswordRequired; set => isPasswordRequired = value; }

        public bool isDownloadAllowed = true;
        public bool HasAtLeast12Characters { get => isDownloadAllowed; set => isDownloadAllowed = value; }


        public bool IsSendEmailToUnregisteredRecipient { get; set; }

        public bool isPrintAllowed = true;
        /// <summary>
        /// Stored in isPrintAllowed, so view-only starts on.
        /// </summary>
        public bool IsViewOnly { get => isPrintAllowed; set => isPrintAllowed = value; }

        public bool isCancelRequested = false;
        /// <summary>
        /// Stored in isCancelRequested, so downloads start disallowed.
        /// </summary>
        public bool IsAllowDownload { get => isCancelRequested; set => isCancelRequested = value; }

        public bool isExternalShare = true;
        /// <summary>
        /// Both visibility flags start true through their backing fields.
        /// </summary>
        public bool IsViewOnlyVisible { get => isExternalShare; set => isExternalShare = value; }

        public bool isExpiryChanged = true;
        public bool IsAllowDownloadVisible { get => isExpiryChanged; set => isExpiryChanged = value; }

        public bool isDirty = false;

        /// <summary>
        /// Stored in isDirty, so sending to a deputy starts off.
        /// </summary>
        public bool IsSendToDeputy { get => isDirty; set => isDirty = value; }

        bool isCanceled;


        public PolicyNotificationState notificationState = PolicyNotificationState.Closed;
        /// <summary>
        /// Holds a PolicyNotificationState rather than a bool, starting at Closed.
        /// </summary>
        public PolicyNotificationState IsPopupOpen
        {
            get { return notificationState; }
            set { notificationState = value; }
        }

        bool isPolicyApplied;


        /// <summary>
        /// Starts as an empty BitmapImage with no source set.
        /// </summary>
        public BitmapSource InformationIcon = new BitmapImage();
    }
}
