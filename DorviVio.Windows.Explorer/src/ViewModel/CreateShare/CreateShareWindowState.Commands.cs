/*
 * Declares the share-creation view model's bindable state and its command properties, and handles
 * two events. The first handler recomputes whether an external recipient group can be created
 * whenever the Recipients collection changes. The second deletes an external user or group through
 * the share SOAP handler, but only after the user confirms. While that server call runs, IsLoading
 * is raised, and it is cleared afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using ShareRecipientType = DorviVio.Windows.Common.EsShare2.ShareRecipientType;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using Microsoft.Win32;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare {
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel,
        ICancelableEditViewModel {

        #region Bindable Properties

        public bool IsSupportEditShareNumberOfDownloads { get; private set; }

        public bool CloseTrigger { get; set; }

        /// <summary>
        /// Starts as an empty UserItem, so bindings see an object rather than null before anything
        /// is assigned.
        /// </summary>
        public UserItem Recipient {
            get;
            set;
        } = new UserItem();

        public string WarningShareApprovalRequest { get; set; }

        /// <summary>
        /// True for any non-null warning, including an empty string; setting the warning to null
        /// hides it.
        /// </summary>
        public bool IsWarningShareApprovalRequest => WarningShareApprovalRequest != null;

        #endregion Bindable Properties

        #region Commands

        public ICommand LoadedCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }

        public ICommand AddRecipientCommand { get; private set; }
        public ICommand ResendEmailCommand { get; private set; }
        public ICommand RemoveRecipientCommand { get; private set; }
        public ICommand SelectedUsersChanged { get; set; }
        public ICommand ShowUsersForGroupCommand { get; set; }
        public ICommand CreateShareCommand { get; private set; }
        public ICommand ShowShareFilesCommand { get; private set; }
        public ICommand RecipientEditCommand { get; set; }
        public ICommand RecipientEditCommitCommand { get; set; }
        public ICommand RecipientEditCancelCommand { get; set; }

        public ICommand ExportRecipientsCommand { get; private set; }
        public ICommand ImportRecipientsCommand { get; private set; }

        public ICommand ShowCreateExternalRecipientGroupCommand { get; private set; }
        public ICommand DeleteExternalRecipientCommand { get; private set; }

        public string AutoCompleteQuery { get => GetAutoCompleteQuery(); set => SetAutoCompleteQuery(value); }

        public bool IsAutoCompleteLoading { get; private set; }
        public bool IsShowAutoComplete { get; set; }
        public bool IsAutoCompleteFocused { get; set; }
        public Guid DriveId { get; set; }
        public ObservableCollection<UserItem> AutoCompleteSource {
            get => GetAutoCompleteSource();
            private set => SetAutoCompleteSource(value);
        }

        #endregion Commands

        #region IDataErrorInfo Members

        public bool HasErrors => hasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion IDataErrorInfo Members

        public IView View { get; private set; }

        /// <summary>
        /// Another name for IsLoading, so a delete in progress also reads as loading files.
        /// </summary>
        public bool IsLoadingFiles {
            get => IsLoading;
            set => IsLoading = value;
        }

        /// <summary>
        /// Rebuilt from the whole collection on every change, whatever the event args say. At least
        /// one recipient must be external and not a group; an empty list gives false.
        /// </summary>
        private void Recipients_Changed(object sender, NotifyCollectionChangedEventArgs e) {
            IsCreateExternalRecipientGroupEnabled = Recipients.Any(r => r.User.IsExternal && !r.User.IsGroup);
        }

        /// <summary>
        /// Anything other than a UserItem is ignored silently. The message text puts "Group" or
        /// "User" and the full name into sStringDeleteExternalRecipient.
        /// </summary>
        private void DeleteExternalRecipient(object obj) {

            if(obj is UserItem user) {
                var message = string.Format(sStringDeleteExternalRecipient, user.IsGroup ? "Group" : "User", user.FullName);
                // Only a Yes answer goes on; any other answer leaves everything unchanged.
                if(View.ShowMessageBox(message, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                    // The flag is set before the blocking server call, and the finally block
                    // clears it even if the call throws. The exception still propagates.
                    IsLoading = true;
                    try {
                        // The server type is External for both (its enum has no group kind).
                        var type = user.IsExternalGroup ? ShareRecipientType.External : ShareRecipientType.External;
                        var result = ShareSoapHandler.Instance.DeleteExternalRecipient(user.UserId, type);
                        // A failure shows the server's error text. A success shows nothing, and
                        // this method does not remove the user from any local collection.
                        if(!result.IsSuccess) {
                            View.ShowMessageBox(result.ErrorMessage);
                        }
                    } finally {
                        IsLoading = false;
                    }
                }
            }
        }

    }

}
