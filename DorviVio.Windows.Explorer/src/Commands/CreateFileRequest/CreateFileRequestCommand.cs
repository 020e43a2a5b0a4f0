/*
 * Runs the create, edit or revoke action of the file request window against the file request API
 * while a non-cancellable progress window is shown, then reports the outcome to the user. Execute
 * validates the window state, hands it to CreateFileRequest through the progress window, and maps
 * the returned SoapResult to a message box. CreateFileRequest picks the API call from the window
 * mode, turns each failure into an error SoapResult instead of throwing, and broadcasts a
 * FileRequestCreatedMessage through the MvvmLight messenger. HandleApiError builds that error
 * result from API faults.
 */
using GalsaRio.PostSharp.Aspects;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using GalsaRio.Common;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.PostSharp;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Commands.CreateFileRequest
{
    public class CreateFileRequestCommand : ICommand
    {
        /// <summary>
        /// Supplies the owner window for the progress dialog and shows every result message.
        /// </summary>
        private IView view;

        public CreateFileRequestCommand(IView view)
        {
            this.view = view;
        }
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always returns true, so CanExecuteChanged is never raised and input checks happen inside
        /// Execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        [LogException]
        public async void Execute(object parameter)
        {
            // A parameter that is not the window state ends the command without any message.
            var state = parameter as CreateFileRequestWindowState;
            if (state == null)
            {
                return;
            }

            // Revoking skips Validate, so a revoke goes ahead even when the form fields would fail
            // validation.
            if (state.Mode != CreateShareWindowMode.RevokeFR)
            {
                if (!state.Validate())
                {
                    return;
                }
            }

            var progressWindow = new ProgressWindow();
            progressWindow.SetProgressMode(true);
            // The work passes no cancellation check, so the dialog offers no cancel.
            progressWindow.SetCancellable(false);
            progressWindow.Owner = view.Window;

            string strAction;
            if (state.IsCreateMode)
            {
                strAction = "Creating";
            }
            else if (state.IsEditMode)
            {
                strAction = "Updating";
            }
            else
            {
                strAction = "Revoking";
            }
            string strProgress = strAction + " File Reqest...";

            // The state object comes back as the third argument of CreateFileRequest, which runs
            // as the progress task's work.
            SoapResult result = await progressWindow.StartProgressTask<SoapResult>(strProgress, Application.Current.Dispatcher, state,
                    null,
                    CreateFileRequest,
                    null
           );

            // A null result reaches the generic failure message in the last branch, as when the
            // mode matches neither branch of CreateFileRequest.
            if (result != null && result.IsSuccess)
            {
                // Any non-create mode, revoke included, gets the update wording; setting
                // CloseTrigger is what closes the window, and only after success.
                view.ShowMessageBox(state.IsCreateMode ? LocaleStrings.Instance.StringSuccessfullSendUploadRequest : LocaleStrings.Instance.StringSuccessfullUpdateUploadRequest);
                state.CloseTrigger = true;
            }
            else if (result != null && !string.IsNullOrEmpty(result.ErrorMessage))
            {
                view.ShowMessageBox(result.ErrorMessage);
            }
            else
            {
                view.ShowMessageBox(LocaleStrings.Instance.StringUnsuccessfullSendUploadRequest);
            }
        }


        [LogException]
        private SoapResult CreateFileRequest(ProgressWindow wnd, CancellationToken ct, object parameter)
        {
            // Returns null when the mode is neither Create, Edit nor RevokeFR.
            var state = parameter as CreateFileRequestWindowState;
            SoapResult seRes = null;
            try
            {
                var fileRequestService = SoapManager.Instance.FileRequestApi;

                // create request_ar
                if (state.Mode == CreateShareWindowMode.Create)
                {
                    try
                    {
                      
                        // Falls back to the storage id when no drive id is set.
                        var driveId = state.DriveId == Guid.Empty ? state.StorageId.ToString() : state.DriveId.ToString();
                        // Converts the size limit to bytes: 5 in MB gives 1 * 1024 * 1024 * 5 =
                        // 5,242,880; neither unit flag gives 0; no limit gives -1, as does the
                        // upload count below.
                        var fileSize = state.FROptions.IsFileSizeLimit ? ((state.IsFileSizeMesureMB ? 1 : state.IsFileSizeMesureGB ? 1024 : 0) * 1024 * 1024 * state.FROptions.MaxFileSize) : -1;
                        var maxUploads = state.FROptions.IsNoOfUploads ? state.FROptions.MaxNoOfUploads : -1;
                        // Entries are split on commas only, so spaces around them are kept.
                        var allowedFileTypes = state.FROptions.FileExtensions != null ? state.FROptions.FileExtensions.Split(',') : null;
                      
                        var recipientsList = state.Recipients.ToList().ConvertAll(r =>
                        {
                            var recipient = new DorviVio.Windows.Common.EsShare.ExternalRecipient();
                            recipient.RecipientId = r.User.UserId;
                            // Internal users become Public recipients and every other type becomes
                            // Specific.
                            recipient.RecipientType = r.User.RecipientType == DorviVio.Windows.Common.EsShare2.RecipientType.Internal ?
                                DorviVio.Windows.Common.EsShare.ShareRecipientType.Public : DorviVio.Windows.Common.EsShare.ShareRecipientType.Specific;
                            recipient.Fullname = r.User.FullName;
                            recipient.Email = r.User.Email;
                            recipient.Mobile = r.User.Mobile;
                            return recipient;
                        }).ToArray();

                        // Result blocks on the task, so a fault inside it arrives as an
                        // AggregateException and is handled by the second catch.
                        seRes = fileRequestService.CreateFileRequest(state.FROptions.Title, driveId, recipientsList, state.FROptions.ExpireAt.ToUniversalTime(), state.FROptions.IsNoExpiry, fileSize, allowedFileTypes, maxUploads, state.FROptions.IsOtp, "",
                                                 state.FROptions.Message ?? "", state.FROptions.NotificationState, false).Result;

                        // FolderUrl is null when the result is not a
                        // CreateUploadRequestSoapResult.
                        Messenger.Default.Send(new FileRequestCreatedMessage() { FolderUrl = (seRes as CreateUploadRequestSoapResult)?.FolderUrl });
                    }
                    catch (SoapHandlerException soapEx)
                    {
                        HandleApiError(soapEx, state, out seRes);
                    }
                    catch (AggregateException aggEx)
                    {
                        // API faults are marked handled because HandleApiError returns true; any
                        // other inner exception makes Handle throw a new AggregateException, which
                        // the outer catch turns into a -10000 result.
                        aggEx.Handle(_ex =>
                        {
                            if (_ex is SoapHandlerException soapEx)
                            {
                                return HandleApiError(soapEx, state, out seRes);
                            }
                            return false;
                        });
                    }
                }
                else if (state.Mode == CreateShareWindowMode.Edit || state.Mode == CreateShareWindowMode.RevokeFR)
                {
                    try
                    {
                        var driveId = state.DriveId == Guid.Empty ? state.StorageId.ToString() : state.DriveId.ToString();
                        if (state.Mode == CreateShareWindowMode.RevokeFR)
                        {
                            // revoke file request will remove all recipients
                            state.LoadFileRequestInfoAsync().GetAwaiter().GetResult();

                            state.Recipients.Clear();
                        }

                        var originalRecipients = state.OriginalRecipients;
                        int[] deletedOptionsList = null;
                        {
                            // A recipient's request id is sent for deletion whenever that recipient
                            // is no longer in the list. Except
                            // relies on the recipient items' equality.
                            if (state.OriginalRecipients.Except(state.Recipients).Any())
                                deletedOptionsList =
                                  state.OriginalRecipients.Except(state.Recipients).Select(s => s.Options).Cast<FileRequestOptionsItem>().Select(x => x.RequestId)
                                  .ToArray();

                            var recipientsList = state.Recipients.ToList().ConvertAll(r =>
                            {
                                var recipient = new DorviVio.Windows.Common.EsShare.ExternalRecipient();
                                recipient.RecipientId = r.User.UserId;
                                recipient.RecipientType = r.User.RecipientType == DorviVio.Windows.Common.EsShare2.RecipientType.Internal ?
                                    DorviVio.Windows.Common.EsShare.ShareRecipientType.Public : DorviVio.Windows.Common.EsShare.ShareRecipientType.Specific;
                                recipient.Fullname = r.User.FullName;
                                recipient.Email = r.User.Email;
                                recipient.Mobile = r.User.Mobile;
                                return recipient;
                            }).ToArray();

                            // Removed recipients travel as their request ids in
                            // deletedOptionsList, which stays null when nobody was removed.
                            seRes = fileRequestService.UpdateFileRequest(
                                state.FROptions.Title,
                                driveId,
                                state.FROptions.RequestId,
                                recipientsList,
                                null,
                                deletedOptionsList,
                                state.FROptions.ExpireAt.ToUniversalTime(),
                                state.FROptions.IsNoExpiry,
                                state.FROptions.IsOtp,
                                state.FROptions.NotificationState).Result;
                            // Broadcasts without a FolderUrl when the request ends up with no
                            // recipients.
                            if (state.Mode == CreateShareWindowMode.RevokeFR || state.Recipients.Count == 0)
                            {
                                Messenger.Default.Send(new FileRequestCreatedMessage());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in edit or revoke, including a faulted API task, becomes an
                        // error result with code -10000 and the stack trace as details.
                        seRes = new SoapResult
                        {
                            ErrorCode = -10000,
                            ErrorMessage = ExceptionUtil.GetExceptionMessage(ex),
                            ErrorDetails = ex.StackTrace
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the mode branches, such as a null state.
                seRes = new ShareExternalSoapResult
                {
                    ErrorCode = -10000,
                    ErrorMessage = ex.Message,
                    ErrorDetails = string.Format("{0}: {1}\r\n  StackTrace:\r\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace),
                };
            }

            return seRes;
        }

        private bool HandleApiError(SoapHandlerException ex, CreateFileRequestWindowState state, out SoapResult seRes)
        {
            // The per-recipient error strings are taken from the fault's own result and changed in
            // place below.
            var errors = (ex.Result as CreateUploadRequestSoapResult)?.Errors;
            seRes = new CreateUploadRequestSoapResult
            {
                ErrorCode = ex.ErrorCode,
                ErrorMessage = ex.ErrorMessage,
                ErrorDetails = ex.ErrorDetails,
            };
            // Per-recipient errors are used only when the fault has no message. They are paired
            // with recipients by position, and the loop stops at the shorter list: an error
            // "invalid email" at index 0 with recipient "A B" becomes "A B - invalid email", and
            // all entries are joined with "; ".
            if (string.IsNullOrEmpty(seRes.ErrorMessage) && errors != null && errors.Count > 0)
            {
                for (int i = 0; i < errors.Count && i < state.Recipients.Count; i++)
                {
                    errors[i] = string.Format("{0} - {1}", state.Recipients[i].User.FullName, errors[i]);
                }

                seRes.ErrorMessage = string.Join("; ", errors);
            }

            // Always reports the fault as handled.
            return true;
        }
    }
}
