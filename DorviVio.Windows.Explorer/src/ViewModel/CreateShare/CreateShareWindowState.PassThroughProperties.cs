using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DorviVio.Desktop.Core.ViewModel;
using DorviVio.Desktop.Global.Models;
using DorviVio.Desktop.UI.Core.Converters;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Interfaces.Section.RootServices;
using DorviVio.Windows.Explorer.View.Popup;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    [NotifyPropertyChanged]
    public partial class CreateShareWindowState :
        IWaitableViewModel,
        ICancelableViewModel,
        ICancelableEditViewModel,
        INotifyDataErrorInfo
    {
        /// <summary>
        /// Recipients is backed by an auto-property, not a plain field. The public setter swaps the
        /// whole collection, so any view bound to the old instance stops seeing changes unless the
        /// new collection is announced.
        /// </summary>
        private ObservableCollection<ShareRecipientItem> _recipients { get; set; }

        /// <summary>
        /// [Reference] makes PostSharp treat the collection as a reference. Changes to its items
        /// are not tracked as part of this object's state.
        /// </summary>
        [Reference]
        public ObservableCollection<ShareRecipientItem> Recipients
        {
            get { return this._recipients; }
            set { this._recipients = value; }
        }

        private List<ShareRecipientItem> _originalRecipients;

        /// <summary>
        /// There is no setter and nothing here assigns the field, so this stays null unless the
        /// field is set elsewhere in the partial class.
        /// </summary>
        [Reference]
        public List<ShareRecipientItem> OriginalRecipients
        {
            get { return this._originalRecipients; }
        }

        private UserItem _editorSavedUser = null;

        /// <summary>
        /// A plain backing field with pass-through accessors. Change notification for it comes only
        /// from the [NotifyPropertyChanged] weaving.
        /// </summary>
        public UserItem EditorSavedUser
        {
            get => _editorSavedUser;
            set => _editorSavedUser = value;
        }

        private ShareOptionsItem _shareOptions = null;

        public ShareOptionsItem ShareOptions
        {
            get => _shareOptions;
            set => _shareOptions = value;
        }

        private UserItem _selectedUser;

        /// <summary>
        /// Gets or sets the selected user.
        /// </summary>
        /// <value>
        /// The selected user.
        /// </value>
        public UserItem SelectedUser
        {
            get { return _selectedUser; }
            set { _selectedUser = value; }
        }

        /// <summary>
        /// There is no setter and nothing here assigns the field, so NotificationsVisibility
        /// returns null unless the field is set elsewhere in the partial class.
        /// </summary>
        private string _NotificationsVisibility = null;

        public string NotificationsVisibility
        {
            get => this._NotificationsVisibility;
        }

        private string _otpLabel;

        /// <summary>
        /// Gets or sets the otp label.
        /// </summary>
        public string OTPLabel
        {
            get
            {
                return this._otpLabel;
            }
            set
            {
                this._otpLabel = value;
            }
        }

        /// <summary>
        /// Gets the OTP regexps.
        /// </summary>
        [Reference]
        public List<string> OTPRegexps
        {
            // Each read builds a new one-element list from Utils.OTPMask. Changing an instance a
            // caller got has no effect on later reads.
            get
            {
                return new List<string>()
                {
                    Utils.OTPMask
                };
            }
        }

        /// <summary>
        /// Gets or sets the share terms and conditions.
        /// </summary>
        public string ShareTermsAndConditions { get; set; }

        /// <summary>
        /// Gets or sets the recipient.
        /// </summary>
        public UserItem Recipient { get; set; }

        /// <summary>
        /// Gets or sets the warning share approval request.
        /// </summary>
        public string WarningShareApprovalRequest { get; set; }

        /// <summary>
        /// Gets the loaded command.
        /// </summary>
        public ICommand LoadedCommand { get; private set; }
        /// <summary>
        /// Gets the unloaded command.
        /// </summary>
        public ICommand UnloadedCommand { get; private set; }

        /// <summary>
        /// Gets the add recipient command.
        /// </summary>
        public ICommand AddRecipientCommand { get; private set; }
        
        /// <summary>
        /// Gets the resend email command.
        /// </summary>
        public ICommand ResendEmailCommand { get; private set; }

        /// <summary>
        /// Gets the remove recipient command.
        /// </summary>
        public ICommand RemoveRecipientCommand { get; private set; }
    }
}
