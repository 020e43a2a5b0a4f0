/*
 * A WPF command that asks for confirmation and then, inside a progress window, sends a folder's
 * edited permission list to the server. Execute shows the prompt and runs ApplyPermissions as the
 * progress task, passing its parameter through as the window state. It then shows the error of any
 * failed result. ApplyPermissions sorts the rows into new, update and delete sets, and sends them
 * through one of two server paths chosen by SoapManager.Instance.IsV13. After a successful result
 * it posts a message that may flip the folder's IsSharedAsDrive flag.
 */
namespace DorviVio.Windows.Explorer.Commands.ManagePermissions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf.Utils;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Diagnostics;

using DorviVio.Windows.Common.Provision;
using Common.EsShare2;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Messages;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;


[Log(AttributePolicy.TrackAll)]
public class ApplyPermissionsCommand : ICommand
{
    /// <summary>
    /// Used as the title of the confirmation box, the progress window and the error box.
    /// </summary>
    private const string ApplyPermissionsTitle = "Apply permissions";
    private const string ApplyPermissionsWarnMessage = "The permissions of the folder will be changed for the listed recipients. Continue?";

    /// <summary>
    /// Supplies the message boxes and the owner window for the progress dialog.
    /// </summary>
    private IView view;


    public ApplyPermissionsCommand(IView view)
    {
        this.view = view;
    }


    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Always returns true, and this class never raises CanExecuteChanged, so the command is never
    /// disabled.
    /// </summary>
    public bool CanExecute([AllowNull] object parameter)
    {
        return true;
    }

    public async void Execute([AllowNull] object parameter)
    {
        // Only an explicit Yes continues, and No is the default button.
        if (view.ShowMessageBox(ApplyPermissionsWarnMessage, ApplyPermissionsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
        {
            var wnd = new ProgressWindow();
            wnd.SetProgressMode(true);
            // Cancelling is turned off, and ApplyPermissions does not read its cancellation token.
            wnd.SetCancellable(false);
            wnd.Owner = view.Window;
            // The command parameter becomes the third argument of ApplyPermissions. The awaited
            // value is that method's return value.
            var result = await wnd.StartProgressTask(ApplyPermissionsTitle, Application.Current.Dispatcher, parameter, null, ApplyPermissions, null);
            // A failed call is reported; nothing was sent when result is null.
            if (result != null && !result.IsSuccess)
            {
                view.ShowMessageBox(result.ErrorMessage, ApplyPermissionsTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
    }

    /// <summary>
    /// Returns null when no set had rows to send; otherwise it returns the last relevant server
    /// result. Any exception becomes a SoapResult instead of escaping. This includes a parameter of
    /// another type, which makes state null and throws on first use.
    /// </summary>
    private SoapResult ApplyPermissions(ProgressWindow wnd, CancellationToken ct, object parameter)
    {
        var state = parameter as ManagePermissionsWindowState;
        SoapResult result = null;
        try
        {
            // A row is new when it has neither a shared-storage id (0) nor a shared-drive id
            // (Guid.Empty). Rows with a UserId at or below UserItem.USER_FOR_GROUP are left out of
            // all three sets.
            var newPermissions = state.PermissionsList.Where(p => p.SharedStorageId == 0 && p.SharedDriveId == Guid.Empty && p.Permission != StorageAccess.Owner && p.UserId > UserItem.USER_FOR_GROUP);

            var updatePermissions = state.PermissionsList.Where(p => (p.SharedStorageId > 0 || p.SharedDriveId != Guid.Empty) && p.Permission != StorageAccess.Owner && p.UserId > UserItem.USER_FOR_GROUP);
            // Rows that already have an id and whose permission is Owner go to the delete set.
            // Rows that already have an id and any other permission go to the update set.
            var deletePermissions = state.PermissionsList.Where(p => (p.SharedStorageId > 0 || p.SharedDriveId != Guid.Empty) && p.Permission == StorageAccess.Owner && p.UserId > UserItem.USER_FOR_GROUP);
            var api = SoapManager.Instance.ManageApi;
            var isV13 = SoapManager.Instance.IsV13;

            // The expiry is sent in UTC, and only when IsExpiry is set. If IsExpiry is set while
            // ExpireAt is null, Value throws and the catch block reports it.
            DateTime? expireAt = state.IsExpiry ? state.ExpireAt.Value.ToUniversalTime() : null;
            // A quota of -1 is sent when quotas are off.
            int quota = state.IsQuota ? state.Quota.Value : -1;

            // Auto-delete is sent as true only together with an expiry.
            var autoDelete = state.IsExpiry && state.IsAutoDelete;

            var otp = state.IsOtp;
            // MaxFileSize is taken as megabytes and converted to bytes, and the long literals make
            // the product 64-bit. For example, 5 becomes 5,242,880 bytes, and with the GB flag
            // that grows to 5,368,709,120.
            var maxFileSize = state.MaxFileSize * 1024L * 1024L;
            if (state.IsFileSizeMesureGB)
                maxFileSize *= 1024L;

            // Takes one tag id per category, the tag at its SelectedTagIndex. It is null when
            // there are no categories.
            int[] tags = state.DocumentTagCategories?.ConvertAll(c => c.Tags[c.SelectedTagIndex].Id).ToArray();

            // This branch sends new and updated recipients together in a single UpdateShareStorage
            // call.
            if (isV13)
            {
                var recipients = new List<ShareStorageRecipient>();
                if (newPermissions.Count() > 0)
                {
                    // Recipient types map as follows: Group to Group, ShareRecipient to
                    // ExternalUser, User to User, and anything else to None. The update loop below
                    // uses the same mapping.
                    recipients = newPermissions.ToList().ConvertAll(
                        p => new ShareStorageRecipient()
                        {
                            UserId = p.UserId,
                            RecipientId = p.UserId,
                            RecipientType = p.UserType == RecipientType.Group ? SharedStorageRecipientType.Group :
                                            p.UserType == RecipientType.ShareRecipient ? SharedStorageRecipientType.ExternalUser :
                                            p.UserType == RecipientType.User ? SharedStorageRecipientType.User
                                            : SharedStorageRecipientType.None,
                            Email = p.Email,
                            Mobile = p.Mobile,
                            Fullname = p.UserFullname,
                            Permissions = p.Permission.GetPermissionsList(p.IsAllowDownload, p.IsAllowWebEdit)
                        });
                }
                if (updatePermissions.Count() > 0)
                {
                    // Updated recipients are appended after the new ones, so the one list holds
                    // both sets.
                    updatePermissions.ToList().ForEach(p => recipients.Add(new ShareStorageRecipient()
                    {
                        UserId = p.UserId,
                        RecipientId = p.UserId,
                        RecipientType = p.UserType == RecipientType.Group ? SharedStorageRecipientType.Group :
                                            p.UserType == RecipientType.ShareRecipient ? SharedStorageRecipientType.ExternalUser :
                                            p.UserType == RecipientType.User ? SharedStorageRecipientType.User
                                            : SharedStorageRecipientType.None,
                        Email = p.Email,
                        Mobile = p.Mobile,
                        Fullname = p.UserFullname,
                        Permissions = p.Permission.GetPermissionsList(p.IsAllowDownload, p.IsAllowWebEdit)
                    }));
                }

                // When both sets are empty nothing is sent here, and result stays null.
                if (recipients.Count > 0)
                {
                    var root = state.Folder.Root;
                    // A storage id is passed only for shared-storage roots. Other roots send null.
                    int? storageId = root.Type == RootItemType.SharedStorage ? root.StorageInfo.Id : null;
                    var title = state.Folder.Title;
                    var path = state.Folder.FileUrl;

                    // Sends the root's title, not the folder's title. Result blocks this progress
                    // task until the asynchronous call completes.
                    result = api.UpdateShareStorage(root.Title, path, root.StorageInfo.Type, recipients.ToArray(), expireAt, quota, autoDelete, storageId, otp, maxFileSize, tags).Result;
                }
            }
            else
            {
                // This branch uses separate calls: new rows are shared through ShareStorage, and
                // existing rows are changed through UpdateSharedStorages.
                if (newPermissions.Count() > 0)
                {
                    var root = state.Folder.Root;
                    var title = state.Folder.Title;
                    var type = root.StorageInfo.Type;
                    var path = state.Folder.FileUrl;

                    var recipients = newPermissions.ToList().ConvertAll(
                        p => new ShareStorageRecipient()
                        {
                            UserId = p.UserId,
                            RecipientId = p.UserId,
                            RecipientType = p.UserType == RecipientType.Group ? SharedStorageRecipientType.Group :
                                            p.UserType == RecipientType.ShareRecipient ? SharedStorageRecipientType.ExternalUser :
                                            p.UserType == RecipientType.User ? SharedStorageRecipientType.User
                                            : SharedStorageRecipientType.None,
                            Email = p.Email,
                            Mobile = p.Mobile,
                            Fullname = p.UserFullname,
                            Permissions = p.Permission.GetPermissionsList(p.IsAllowDownload, p.IsAllowWebEdit)
                        });

                    int? storageId = root.Type == RootItemType.SharedStorage ? root.StorageInfo.Id : null;

                    result = ShareSoapHandler.Instance.ShareStorage(title, path, type, recipients.ToArray(), expireAt, quota, autoDelete, storageId, otp, maxFileSize, tags);
                }
                // When both sets have rows, this call's result replaces the one from ShareStorage.
                if (updatePermissions.Count() > 0)
                {
                    var recipients = updatePermissions.ToList().ConvertAll(p =>
                        {
                            ExternalRecipient extRecipient = null;
                            // Only users and share recipients get ExternalUserInfo. Groups and
                            // other types send null.
                            if (p.UserType == RecipientType.User || p.UserType == RecipientType.ShareRecipient)
                            {
                                extRecipient = new ExternalRecipient()
                                {
                                    RecipientId = p.UserId,
                                    RecipientType = p.UserType == RecipientType.ShareRecipient ? RecipientType.ShareRecipient : RecipientType.User,
                                    Fullname = p.UserFullname,
                                    Email = p.Email,
                                    Mobile = p.Mobile
                                };
                            }


                            // Each update is addressed only by the row's SharedStorageId.
                            return new UpdateSharedStorage()
                            {
                                SharedStorageId = p.SharedStorageId,
                                Permissions = p.Permission.GetPermissionsList(p.IsAllowDownload, p.IsAllowWebEdit),
                                ExternalUserInfo = extRecipient
                            };
                        }
                    );
                    result = ShareSoapHandler.Instance.UpdateSharedStorages(recipients.ToArray(), expireAt, quota, autoDelete, otp, maxFileSize, tags);
                }

            }
            // Deletes run after the create or update step, on every server version, and their
            // result replaces any earlier successful one. The ids are SharedStorageId only, so rows known
            // only by a shared-drive id send 0.
            if (deletePermissions.Count() > 0)
            {
                var ids = deletePermissions.ToList().ConvertAll(p => p.SharedStorageId).ToArray();
                // The folder is identified by its root storage's DriveId as a string together with
                // its FileUrl.
                var deleteResult = api.DeleteSharedStorages(state.Folder.Root.StorageInfo.DriveId.ToString(), state.Folder.FileUrl, ids).Result;
                if (result == null || result.IsSuccess)
                    result = deleteResult;
            }

            // The flag update runs only for a non-null, successful final result.
            if (result != null && result.IsSuccess)
            {
                var folderItem = state.Folder;
                // Marks the folder as shared when it was not yet shared as a drive and at least
                // one new row was sent.
                bool isCreated = !folderItem.IsSharedAsDrive && newPermissions.Count() > 0;
                // Marks the folder as unshared when every non-initiator row was deleted. For
                // example, with three rows of which one is the initiator, two deletes gives 2 == 2
                // and the flag is cleared.
                bool isDeleted = folderItem.IsSharedAsDrive && state.PermissionsList.Where(p => !p.IsShareInitiator).Count() == deletePermissions.Count();
                // The message is posted through the application dispatcher and not awaited, so
                // receivers run on the UI thread after this method returns.
                Application.Current.Dispatcher.InvokeAsync(() => Messenger.Default.Send(new UpdateStorageItemMessage(folderItem, item =>
                {
                    // isCreated is checked first; when neither case holds, the flag is left
                    // unchanged.
                    if (isCreated) item.IsSharedAsDrive = true;
                    else if (isDeleted) item.IsSharedAsDrive = false;
                })));
            }
        }
        catch (Exception ex)
        {
            // Code -10000 marks a local exception rather than a server reply. Execute shows its
            // ErrorMessage, and the stack trace is kept in ErrorDetails.
            result = new SoapResult() { ErrorCode = -10000, ErrorMessage = ExceptionUtil.GetExceptionMessage(ex), ErrorDetails = ex.StackTrace };
        }
        return result;
    }

}
