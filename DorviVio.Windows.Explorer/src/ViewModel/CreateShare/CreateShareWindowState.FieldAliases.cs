/*
 * Gives the create-share window state a set of property names, each a plain get/set pass-through
 * to one backing member, so other parts of the partial class can use either name for the same
 * storage. No property here adds validation, change notification or side effects, so a write
 * through an alias changes the backing member directly. Several aliases point at members whose
 * names differ from their own, so the backing member, not the property name, decides which state a
 * read or write touches.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : IWaitableViewModel, ICancelableEditViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Setting this swaps the whole collection held in files, and raises no change notification
        /// from here.
        /// </summary>
        protected ObservableCollection<StorageItem> _files { get => files; set => files = value; }
        protected ObservableCollection<ShareRecipientItem> _recipients { get => recipients; set => recipients = value; }
        protected List<ShareRecipientItem> _originalRecipients { get => originalRecipients; set => originalRecipients = value; }
        private UserItem CurrentUser { get => currentUser; set => currentUser = value; }
        protected ShareOptionsItem _shareOptions { get => shareOptions; set => shareOptions = value; }
        private UserItem DefaultUser { get => defaultUser; set => defaultUser = value; }
        private bool IsBusy { get => isBusy; set => isBusy = value; }
        private bool IsReadOnly { get => isReadOnly; set => isReadOnly = value; }
        /// <summary>
        /// IsSharing stores into isInitialized, so setting it also changes whatever reads
        /// isInitialized.
        /// </summary>
        private bool IsSharing { get => isInitialized; set => isInitialized = value; }
        private bool CanSave { get => canSave; set => canSave = value; }
        private bool IsExpiryEnabled { get => isExpiryEnabled; set => isExpiryEnabled = value; }
        private bool IsPasswordRequired { get => isPasswordRequired; set => isPasswordRequired = value; }
        private bool IsDownloadAllowed { get => isDownloadAllowed; set => isDownloadAllowed = value; }
        private bool IsPrintAllowed { get => isPrintAllowed; set => isPrintAllowed = value; }
        /// <summary>
        /// IsEditAllowed shares isCancelRequested, while IsCancelRequested uses isCancelRequested2,
        /// so these are two separate flags.
        /// </summary>
        private bool IsEditAllowed { get => isCancelRequested; set => isCancelRequested = value; }
        private bool IsExternalShare { get => isExternalShare; set => isExternalShare = value; }
        private bool IsNotificationEnabled { get => isExpiryChanged; set => isExpiryChanged = value; }
        /// <summary>
        /// IsRecipientLimited reads isDirty while IsDirty reads isDirty2, so setting one leaves the
        /// other unchanged.
        /// </summary>
        private bool IsRecipientLimited { get => isDirty; set => isDirty = value; }
        private PolicyNotificationState PolicyNotification { get => notificationState; set => notificationState = value; }
        private bool IsPolicyApplied { get => isPolicyApplied; set => isPolicyApplied = value; }
        /// <summary>
        /// MaxRecipients and downloadLimit are the same int, so assigning through either name
        /// changes both.
        /// </summary>
        private int MaxRecipients { get => downloadLimit; set => downloadLimit = value; }
        private string Message { get => defaultOtpFormat; set => defaultOtpFormat = value; }
        private string Subject { get => externalRecipientText; set => externalRecipientText = value; }
        private bool IsDirty { get => isDirty2; set => isDirty2 = value; }
        private bool IsCancelRequested { get => isCancelRequested2; set => isCancelRequested2 = value; }
        /// <summary>
        /// Errors returns the otpRegexpList instance itself, so adding to Errors adds to that list.
        /// </summary>
        private List<string> Errors { get => otpRegexpList; set => otpRegexpList = value; }
        private bool IsExpirationRequired { get => isAutoCompleteActive; set => isAutoCompleteActive = value; }
        private bool IsWaiting { get => isPasswordRequired2; set => isPasswordRequired2 = value; }
        private UserItem _recipient { get => editorUser; set => editorUser = value; }
        private string SearchText { get => noticeText; set => noticeText = value; }

        private ICommand CancelCommand { get => cancelCommand; set => cancelCommand = value; }
        private ICommand EditCommand { get => editCommand; set => editCommand = value; }

        // Backing members the pieces of this class read and write (declared nowhere else).
        private ObservableCollection<ShareRecipientItem> AddedRecipients;
        /// <summary>
        /// Backs MaxRecipients and holds 0 until it is assigned.
        /// </summary>
        private int downloadLimit;
        /// <summary>
        /// Backs IsCancelRequested and starts false.
        /// </summary>
        private bool isCancelRequested2;
        /// <summary>
        /// Backs IsDirty and starts false.
        /// </summary>
        private bool isDirty2;
    }
}
