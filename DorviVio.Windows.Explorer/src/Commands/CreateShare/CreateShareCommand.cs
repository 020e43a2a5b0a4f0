/*
 * Validates a share window state, then runs the share operation under a non-cancellable progress
 * window and reacts to its result. The worker splits the window's recipients against its original
 * recipients into added, removed and kept groups. Added recipients get new shares; in Edit mode,
 * removed ones are unshared and kept ones are updated with their own options. On success it
 * broadcasts messages so shared-out lists and each file's shared flag are refreshed. Errors become
 * a SoapResult rather than escaping, so Execute only inspects the returned result.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Config;
using GalsaRio.Common.Wpf.Utils;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ShareFileInfo = DorviVio.Windows.Common.EsShare.ShareFileInfo;
using ExternalRecipient = DorviVio.Windows.Common.EsShare2.ExternalRecipient;

namespace DorviVio.Windows.Explorer.Commands.CreateShare;

public class CreateShareCommand : ICommand
{
    IView view;


    public CreateShareCommand(IView view)
    {
        this.view = view;
    }

    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// The command is always enabled; validity is checked in Execute instead.
    /// </summary>
    public bool CanExecute(object parameter)
    {
        return true;
    }

    [Log]
    public async void Execute(object parameter)
    {
        // The recipients and options are checked first (an expiry left unset fails); the window
        // shows what fails, and nothing is sent.
        if (parameter is CreateShareWindowState toShare && !toShare.Validate())
        {
            return;
        }

        // Owned by the view's window; cancellation is turned off, and the token passed to
        // CreateShare is not consulted.
        var progressWindow = new ProgressWindow();
        progressWindow.SetProgressMode(true);
        progressWindow.SetCancellable(false);
        progressWindow.Owner = view.Window;
        var ret = await progressWindow.StartProgressTask("Sharing...", Application.Current.Dispatcher, parameter, null, CreateShare, null);

        // ErrorCode 0 wins even for a ShareExternalSoapResult. A null result, or a plain
        // SoapResult such as CreateShare's -10000 one, matches neither branch, so no message is
        // shown and the window stays open.
        if (ret?.ErrorCode == 0)
        {
            CreateShareWindowState state = parameter as CreateShareWindowState;

            state.CloseTrigger = true;
        }
        else if (ret is ShareExternalSoapResult shareResult)
        {
            // Checked in order error, warning, success; both message boxes show ErrorMessage,
            // differing only in icon.
            if (shareResult.HasError)
            {
                view.ShowMessageBox(ret.ErrorMessage, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (shareResult.HasWarning)
            {
                view.ShowMessageBox(ret.ErrorMessage, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (shareResult.HasSuccess)
            {
                CreateShareWindowState state = parameter as CreateShareWindowState;
                state.CloseTrigger = true;
            }
        }
    }

    [Log]
    SoapResult CreateShare(ProgressWindow wnd, System.Threading.CancellationToken ct, object parameter)
    {
        CreateShareWindowState state = parameter as CreateShareWindowState;
        SoapResult seRes = null;

        try
        {
            List<ShareRecipientItem> recipients = state.Recipients.Where(r => r.User.GroupId == null && !state.OriginalRecipients.Exists(r2 => r2.User.UserId == r.User.UserId || (r2.User.Email.Equals(r.User.Email, StringComparison.InvariantCultureIgnoreCase) && r2.User.IsExternal == r.User.IsExternal))).ToList();
            int newCount = recipients.Count;
            int oldCount = 0;

            var files = state.Files.ToList().ConvertAll(f => new ShareFileInfo()
            {
                DocumentUrl = !string.IsNullOrEmpty(f.FileUrl) ? f.FileUrl : Configuration.Instance.GetFileUrlByRelativePath(f.RelativePath),
                FileSize = f.Size,
                LastModifiedDateTime = f.Modified
            }).ToArray();

            IShareApi api = SoapManager.Instance.ShareApi;

            // Create mode calls ShareItems even with zero added recipients; Edit mode calls it
            // only when someone was added.
            if ((state.Mode == CreateShareWindowMode.Create) || (recipients.Count > 0))
            {
                try
                {
                    ShareRecipientInfo[] rcps = recipients.ConvertAll(r => new ShareRecipientInfo
                    {
                        Email = r.User.Email,
                        Fullname = r.User.FullName,
                        Mobile = r.User.Mobile,
                        IsExternal = r.User.IsExternalEntity,
                        UserId = r.User.UserId,
                        RecipientType = (r.User.RecipientType == RecipientType.ExternalToInternal || r.User.RecipientType == RecipientType.PotentialUserToInternal) ? RecipientType.Internal : RecipientType.External
                    }).ToArray();

                    ShareOptionsItem shareOptions = state.ShareOptions;
                    // When downloads are required and 5 remain, 5 is sent; when not required or
                    // when 0 or fewer remain, 0 is sent.
                    shareOptions.NumberOfDownload = (state.IsNumberOfDownloadRequired && shareOptions.RemainingDownloads > 0) ? shareOptions.RemainingDownloads : 0;

                    // Only the first file's root decides the storage. An empty Files list throws
                    // here, and the outer catch turns that into the -10000 result.
                    var rootItem = state.Files[0]?.Root?.StorageInfo;
                    // The DriveId text is used when it is set and not Guid.Empty; otherwise it is
                    // the StorageSpaceId text, or null when no root storage info exists.
                    var storageId = rootItem?.DriveId != Guid.Empty && rootItem?.DriveId != null ? rootItem?.DriveId.ToString() : rootItem?.StorageSpaceId.ToString();
                    var isShared = state.Files[0]?.Root?.StorageInfo?.IsShared;

                    // Result blocks until the call ends, so failures arrive wrapped in
                    // AggregateException, which is why both catch blocks exist. The expiry is
                    // converted to UTC.
                    seRes = api.ShareItems(files, rcps, shareOptions.ExpireAt.ToUniversalTime(), shareOptions.IsNoExpiry, null, shareOptions.Message, shareOptions.IsOtp, shareOptions.IsViewOnly, shareOptions.NumberOfDownload, shareOptions.NotificationState, false, storageId, isShared).Result;
                }
                catch (SoapHandlerException ex)
                {
                    HandleApiError(ex, out seRes);
                }
                catch (AggregateException ae)
                {
                    // Inner SoapHandlerExceptions become seRes, the last one winning; any other
                    // inner exception makes Handle rethrow, and the outer catch reports it as
                    // -10000.
                    ae.Handle(_ex =>
                    {
                        if (_ex is SoapHandlerException ex)
                            return HandleApiError(ex, out seRes);
                        else
                            return false;
                    });
                }
            }

            if (state.Mode == CreateShareWindowMode.Edit)
            {
                // The reverse match: originals with no counterpart in the current list under the
                // same UserId or Email rule.
                List<ShareRecipientItem> removedRecipients = state.OriginalRecipients.FindAll(r => state.Recipients.FirstOrDefault(r2 => r2.User.UserId == r.User.UserId || (r2.User.Email.Equals(r.User.Email, StringComparison.InvariantCultureIgnoreCase) && r2.User.IsExternal == r.User.IsExternal)) == null);
                oldCount = removedRecipients.Count;

                if (oldCount > 0)
                {
                    try
                    {
                        // Share ids are joined with semicolons, e.g. ids 12 and 15 give "12;15".
                        var ids = String.Join(";", removedRecipients.ConvertAll<int>(r => r.Options.ShareId));
                        var status = api.UnshareShareItems(ids, null).Result;
                        // A successful unshare replaces any result already held in seRes,
                        // including one from ShareItems.
                        seRes = new ShareExternalSoapResult() { ErrorCode = 0 };
                    }
                    catch (SoapHandlerException ex)
                    {
                        HandleApiError(ex, out seRes);
                    }
                    catch (AggregateException ae)
                    {
                        ae.Handle(_ex =>
                        {
                            if (_ex is SoapHandlerException ex)
                                return HandleApiError(ex, out seRes);
                            else
                                return false;
                        });
                    }
                }

                // Kept recipients are updated with their own per-recipient options, not the
                // window-wide ShareOptions used for new shares.
                var sharedRecipients = state.Recipients.Where(r => state.OriginalRecipients.Exists(r2 => r2.User.UserId == r.User.UserId || (r2.User.Email.Equals(r.User.Email, StringComparison.InvariantCultureIgnoreCase) && r2.User.IsExternal == r.User.IsExternal))).ToList();

                if (sharedRecipients.Count > 0)
                {
                    var up = sharedRecipients.ConvertAll<ShareInfoToUpdate>(rec => new ShareInfoToUpdate()
                    {
                        ShareId = rec.Options.ShareId,
                        Recipient = new ExternalRecipient()
                        {
                            Email = rec.User.Email,
                            Fullname = rec.User.FullName,
                            Mobile = rec.User.Mobile,
                        },
                        ExpireDate = rec.Options.ExpireAt.ToUniversalTime(),
                        NoExpiry = rec.Options.IsNoExpiry,
                        OtpRequired = rec.Options.IsOtp,
                        SendAllNotifications = rec.Options.IsNotifications,
                        Notifications = rec.Options.NotificationState,
                        NumberOfDownload = rec.Options.RemainingDownloads
                    });

                    try
                    {
                        // This result replaces whatever the earlier steps left in seRes.
                        seRes = api.UpdateShareItems(up.ToArray()).Result;
                    }
                    catch (SoapHandlerException ex)
                    {
                        HandleApiError(ex, out seRes);
                    }
                    catch (AggregateException ae)
                    {
                        ae.Handle(_ex =>
                        {
                            if (_ex is SoapHandlerException ex)
                                return HandleApiError(ex, out seRes);
                            else
                                return false;
                        });
                    }
                }
            }

            // seRes stays null only when no API call was made, e.g. Edit mode with an empty
            // recipient list and no originals; that still counts as success here.
            if (seRes == null || seRes.ErrorCode == 0)
            {
                // send msg
                Messenger.Default.Send(new SharedOutItemUpdatedMessage());
                // The files are marked unshared only when every original recipient was removed and
                // none was added, e.g. 3 of 3 removed; removing 2 of 3 leaves them shared.
                bool isDeleted = oldCount > 0 && oldCount == state.OriginalRecipients.Count && newCount == 0;

                ObservableCollection<StorageItem> storageItems = state.Files;

                // Storage items are updated through the dispatcher; when Application.Current is
                // null the refresh is skipped.
                Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    foreach (StorageItem sf in storageItems)
                    {
                        Messenger.Default.Send(new UpdateStorageItemMessage(sf, (item) =>
                        {
                            // Any added recipient marks a file shared; it is cleared only in the
                            // isDeleted case.
                            if (!item.IsShared && newCount > 0)
                                item.IsShared = true;
                            else if (item.IsShared && isDeleted)
                                item.IsShared = false;
                        }));
                    }
                });
            }
        }
        catch (Exception ex)
        {
            // Any other failure, including a null state, is reported with code -10000, a readable
            // message and the stack trace as details.
            seRes = new SoapResult { ErrorCode = -10000, ErrorMessage = ExceptionUtil.GetExceptionMessage(ex), ErrorDetails = ex.StackTrace };
        }

        return seRes;
    }

    /// <summary>
    /// Copies the exception's code, message and details into a ShareExternalSoapResult so Execute
    /// can show it. Returning true tells AggregateException.Handle the inner exception is handled.
    /// </summary>
    bool HandleApiError(SoapHandlerException shex, out SoapResult seRes)
    {
        seRes = new ShareExternalSoapResult()
        {
            ErrorCode = shex.ErrorCode,
            ErrorMessage = shex.ErrorMessage,
            ErrorDetails = shex.ErrorDetails
        };

        return true;
    }
}
