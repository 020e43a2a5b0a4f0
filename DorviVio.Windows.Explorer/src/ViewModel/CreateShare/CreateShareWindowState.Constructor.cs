/*
 * Sets up the state behind the create-share window. It stores the view and the share and
 * drive-file APIs, creates the pending recipient entry and the share options, and binds the
 * window's commands to handlers. It also prepares the autocomplete timer with a placeholder list
 * and reads feature flags from the API version and login features. Finally it subscribes to
 * recipient changes and calls Initialize.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Explorer.Commands.CreateShare;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
    {
        public CreateShareWindowState(IView view, IShareApi shareApi, IDriveFilesApi driveFilesApi, ILoginStatusProvider loginStatusProvider, IApiVersionProvider apiVersionProvider)
        {
            View = view;
            _shareApi = shareApi;
            _driveFilesApi = driveFilesApi;
            _apiVersionProvider = apiVersionProvider;
            // Pending recipient entry, built with OTPRegexps and marked as a share recipient.
            _recipient = new UserItem(OTPRegexps) { RecipientType = RecipientType.ShareRecipient };

            // Must be created before ImportRecipientsCommand, which receives _shareOptions.
            _shareOptions = new ShareOptionsItem(this);

            LoadedCommand = new DelegateCommand(Loaded);
            UnloadedCommand = new DelegateCommand(Unloaded);
            AddRecipientCommand = new RelayCommand<UserItem>(AddRecipient);
            ResendEmailCommand = new RelayCommand<ShareRecipientItem>(ResendEmail);
            RemoveRecipientCommand = new RelayCommand<ShareRecipientItem>(RemoveRecipient);
            SelectedUsersChanged = new DelegateCommand(SelectedUsersChangedExecute);
            ShowUsersForGroupCommand = new RelayCommand<ShareRecipientItem>(ShowUsersForGroup);
            CreateShareCommand = new CreateShareCommand(view);
            ShowShareFilesCommand = new ShowShareFilesCommand(view);
            RecipientEditCommand = new DelegateCommand(RecipientEditExecute);
            RecipientEditCommitCommand = new DelegateCommand(RecipientEditCommit);
            RecipientEditCancelCommand = new DelegateCommand(RecipientEditCancel);
            ImportRecipientsCommand = new ImportRecipientsCommand(this, _shareOptions);
            ExportRecipientsCommand = new ExportRecipientsCommand(this);
            ShowCreateExternalRecipientGroupCommand = new ShowCreateExternalRecipientGroupCommand(this);
            DeleteExternalRecipientCommand = new DelegateCommand(DeleteExternalRecipient);
            AutoCompleteSource = new ObservableCollection<UserItem>();
            // With AutoReset off, Elapsed fires once per start instead of repeating.
            _autoCompleteTimer.AutoReset = false;
            _autoCompleteTimer.Elapsed += AutoCompleteTimer_Elapsed;
            // Single placeholder item whose FullName is the please-wait text.
            _autoCompleteWaitSource = new ObservableCollection<UserItem> { new UserItem(OTPRegexps) { FullName = sStringCreateSharePleaseWait } };

            // External groups are offered only when the server passes the 9.2.1 version check.
            IsSupportExternalGroups = _apiVersionProvider.IsVersion_9_2_1();
            IsSupportEditShareNumberOfDownloads = loginStatusProvider.LoginFeatures.IsSupportEditShareNumberOfDownloads;

            // Any recipient changes made by Initialize below also reach Recipients_Changed,
            // because this subscription comes first.
            Recipients.CollectionChanged += Recipients_Changed;

            // Runs last, once every field and command above is in place.
            Initialize();
        }
    }

}
