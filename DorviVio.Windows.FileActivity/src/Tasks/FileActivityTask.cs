/*
 * Runs one file activity item through the subclass-defined Process step and turns its outcome into
 * a final item status. ProcessMain marks the item as processing, links the item's cancel request
 * to the task's cancellation source, calls Process, and then picks Cancelled, Completed or
 * Warning. If Process throws, a SyncAbortException ends as Cancelled, and any other exception goes
 * through ProcessException and SetFailureStatus, which either schedules a retry or marks the item
 * as failed. Subclasses can call ProcessOperation to poll a server operation, which copies
 * progress onto the item and turns failed operation states into FileActivityException. Started
 * fires before processing and Finished fires from the finally block, after the cancel handler is
 * unhooked.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Resources;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using Microsoft.Extensions.Logging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;
using System.Threading;
using LocaleStrings = DorviVio.Windows.FileActivity.Resources.LocaleStrings;

namespace DorviVio.Windows.FileActivity.Tasks
{
    /// <summary>
    /// Commong activity item processing task
    /// </summary>
    public abstract class FileActivityTask
    {
        private static readonly ILogger<FileActivityTask> Logger = GalsaRio.Log.Logger.GetLogger<FileActivityTask>();

        /// <summary>
        /// The one cancellation source behind CancellationToken, both Cancel overloads and
        /// ProcessOperation. Once it is cancelled, ProcessMain reports Cancelled even if Process
        /// returns normally.
        /// </summary>
        protected CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// The status written to the item when ProcessMain begins. It is protected so a subclass
        /// can assign a different starting status.
        /// </summary>
        protected FileActivityStatus statusProcessing = FileActivityStatus.Processing;
        /// <summary>
        /// Set only for the span of ProcessMain and read only by ToString.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Fired when task started
        /// </summary>
        public event Action<FileActivityTask> Started;

        /// <summary>
        /// Fired when task finished (success, failure, cancelled in all cases)
        /// </summary>
        public event Action<FileActivityTask> Finished;

        /// <summary>
        /// Fired when are not managed by task error thrown inside task
        /// </summary>
        public event Action<FileActivityTask, Exception> Crashed;

        /// <summary>
        /// Associated activity items
        /// </summary>
        public virtual FileActivityItem Item { get; private set; }
        
        /// <summary>
        /// Is queue should be used for count available tasks running
        /// </summary>
        public bool UseQueue { get; private set; }

        /// <summary>
        /// Cancellation token to allow abort all tasks
        /// </summary>
        public virtual CancellationToken CancellationToken
        {
            // Created once in the constructor and never replaced or reset here, so after a cancel
            // every later read returns an already cancelled token.
            get { return cancellationTokenSource.Token; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Activity item</param>
        public FileActivityTask(FileActivityItem item)
        {
            try
            {
                Item = item;
                cancellationTokenSource = new CancellationTokenSource();
                // The setter is private and only the constructor assigns it, so it is true for
                // every task.
                UseQueue = true;
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~FileActivityTask()
        {
            // Logs which item is being collected when the runtime finalizes the task.
            Logger.LogInformation("Finalizing FileActivityTask: Action - {0}, Type - {1}, FileUrl - {2}",
                Item.ActionDescription, GetType().Name, Item.StorageItem?.FileUrl);
        }

        /// <summary>
        /// Process main - start processign file activity item
        /// </summary>
        public void ProcessMain()
        {
            try
            {
                isRunning = true;

                try
                {
                    // Names the worker thread after the concrete task type, so log lines can be
                    // told apart per task kind.
                    GalsaRio.Log.Logger.SetCurrentThreadName(GetType().Name);
                    
                    Started?.Invoke(this);

                    // Resets status and failure kind before Process, so a retry does not carry
                    // over Network or Retrying from an earlier failed attempt. The handler is
                    // attached before Process so a cancel requested on the item while Process runs
                    // reaches Cancel.
                    Item.Status = statusProcessing;
                    Item.FailureKind = FileActivityFailureKind.Generic;
                    Item.CancelRequested += Item_CancelRequested;

                    Process();

                    // Checked only after Process returns, so a Process that simply stops early on
                    // cancellation still ends as Cancelled. The default text is used only when
                    // ErrorMessage is empty, so a message set by Cancel(string) survives. Without
                    // cancellation, a non-empty StatusMessage left by Process gives Warning
                    // instead of Completed.
                    if (cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        Item.Status = FileActivityStatus.Cancelled;

                        if (string.IsNullOrEmpty(Item.ErrorMessage))
                        {
                            Item.ErrorMessage = LocaleStrings.Instance.StringErrorTaskCancelledByUser;
                        }
                    }
                    else
                    if (string.IsNullOrEmpty(Item.StatusMessage))
                    {
                        Item.Status = FileActivityStatus.Completed;
                    }
                    else
                    {
                        Item.Status = FileActivityStatus.Warning;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "");

                    // Treated as a user cancel, so ProcessException and Crashed are skipped for
                    // this exception type.
                    if (e is SyncAbortException)
                    {
                        Item.Status = FileActivityStatus.Cancelled;

                        if (string.IsNullOrEmpty(Item.ErrorMessage))
                        {
                            Item.ErrorMessage = LocaleStrings.Instance.StringErrorTaskCancelledByUser;
                        }
                    }
                    else
                    {
                        // Errors thrown by ProcessException or by a Crashed handler are only
                        // logged, so the finally block still runs. Crashed fires only if
                        // ProcessException succeeds.
                        try
                        {
                            // Process errors
                            ProcessException(e);
                            Crashed?.Invoke(this, e);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogError(exception, "");
                        }
                    }
                }
                finally
                {
                    // Detaches first so later cancel requests on the item no longer reach this
                    // task, and then raises Finished.
                    Item.CancelRequested -= Item_CancelRequested;

                    InvokeFinished();

                    isRunning = false;
                }
            }
            catch (Exception e)
            {
                // Reached mainly by exceptions rethrown from InvokeFinished, since failures of
                // Process are handled by the inner catch.
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how Finished is raised. An exception from a handler is
        /// logged and rethrown out of ProcessMain.
        /// </summary>
        protected virtual void InvokeFinished()
        {
            try
            {
                Finished?.Invoke(this);
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Forwards the item's cancel request to the parameterless Cancel, which a subclass may
        /// override.
        /// </summary>
        private void Item_CancelRequested(FileActivityItem item)
        {
            try
            {
                Cancel();
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Process Soap operation
        /// </summary>
        /// <param name="operationId">Operation identifier</param>
        /// <returns>Process result</returns>
        protected virtual ProcessOperationResult ProcessOperation(Guid operationId)
        {
            // The helper shares the task's token, so calling Cancel also stops polling of the
            // server operation.
            var helper = new FileOperationHelper(
                SoapManager.Instance.OperationsApi,
                operationId, cancellationTokenSource.Token);

            helper.OperationStatusUpdated += (status, progressPercent) =>
            {
                // While the operation waits for input, progress shows 0. The item status comes
                // from GetOperationProcessingStatus.
                Item.ProgressPercent = status.State == OperationState.WaitInput ? 0 : progressPercent;
                Item.Status = GetOperationProcessingStatus(status);
            };

            try
            {
                return helper.ProcessOperation();
            }
            catch (FileOperationException e)
            {
                // OperationFailed becomes Failed with the server Result attached. NotFound sets no
                // Status, so SetFailureStatus falls back to Failed. Expired carries Expired, which
                // a non-watcher item keeps as its final status. Any other state rethrows the
                // original exception.
                switch (e.Status.State)
                {
                    case OperationState.OperationFailed:
                        throw new Exceptions.FileActivity.FileActivityException(
                            String.Format("Server error - {0} (Status - {1})", e.Status.Result, e.Status.Status), e)
                        {
                            Result = e.Status.Result,
                            Status = DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityStatus.Failed
                        };
                    
                    case OperationState.NotFound:
                        throw new DorviVio.Windows.FileActivity.Exceptions.FileActivity.FileActivityException("Operation not found", e);
                        
                    case OperationState.Expired:
                        throw new DorviVio.Windows.FileActivity.Exceptions.FileActivity.FileActivityException("Opearion timeout", e)
                        {
                            Status = DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityStatus.Expired
                        };

                    case OperationState.Cancelled:
                        // A server-side cancel is turned into a local cancel, so ProcessMain ends
                        // the item as Cancelled instead of treating it as a failure.
                        cancellationTokenSource.Cancel();
                        return new ProcessOperationResult(true);

                    default:
                        throw;
                }
            }
        }

        /// <summary>
        /// Get processing status based on Soap operation status
        /// </summary>
        /// <param name="operationStatus">Operation status</param>
        /// <returns>File ectivity processing status</returns>
        protected virtual FileActivityStatus GetOperationProcessingStatus(OperationStatus operationStatus)
        {
            // Every state other than InProgress, including WaitInput, is shown as Waiting.
            if (operationStatus.State != OperationState.InProgress)
            {
                return FileActivityStatus.Waiting;
            }

            return FileActivityStatus.Processing;
        }

        /// <summary>
        /// Cancel process
        /// </summary>
        public virtual void Cancel()
        {
            try
            {
                // Only signals the token. Process must observe it, and the final status is decided
                // in ProcessMain after Process returns.
                cancellationTokenSource.Cancel();
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }


        /// <summary>
        /// Cancel process (exactly)
        /// </summary>
        /// <param name="message">Error massage to show</param>
        public virtual void Cancel(string message)
        {
            try
            {
                cancellationTokenSource.Cancel();
                // Set after cancelling. ProcessMain keeps this non-empty message instead of the
                // default cancelled text.
                Item.ErrorMessage = message;
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }


        /// <summary>
        /// Messages for common exceptions
        /// </summary>
        /// <param name="ex">Exception to process</param>
        /// <returns>Exception message</returns>
        protected static string GetExceptionMessage(Exception ex)
        {
            try
            {
                string message;

                // Get file upload or download error
                if (ex is FileUploadException &&
                    ex.InnerException is SoapHandlerException)
                {
                    // For an upload failure caused by a SOAP handler error, the inner exception
                    // carries the useful message.
                    message = ExceptionUtil.GetExceptionMessage(ex.InnerException);
                }
                else if (ex is FileActivityException)
                {
                    message = (ex as FileActivityException).Message;
                }
                else
                {
                    message = ExceptionUtil.GetExceptionMessage(ex);
                }

                // Compares in lower case against the message of a default PathTooLongException,
                // which is the runtime's own text, and swaps in the localized path-too-long
                // string.
                if (message.ToLower().Contains(
                    (new PathTooLongException()).Message.ToLower()))
                {
                    message = LocaleStrings.Instance.StringErrorPathTooLong;
                }

                return message;
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Process exceptions for finished processing item
        /// </summary>
        /// <param name="ex"></param>
        protected virtual void ProcessException(Exception ex)
        {
            try
            {
                // The base version only records failure data on Item. Subclasses override this to
                // add their own handling.
                SetFailureStatus(Item, ex);
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Set item failure status based on eception
        /// </summary>
        /// <param name="item">Associated item</param>
        /// <param name="ex">Exception</param>
        public static void SetFailureStatus(FileActivityItem item, Exception ex)
        {
            // Null unless ex is a FileActivityException that carries a Status. It is kept so the
            // Expired case can be restored at the end.
            var exceptionStatus = (ex as FileActivityException)?.Status;
            item.Status = exceptionStatus ?? FileActivityStatus.Failed;
            item.ErrorMessage = GetExceptionMessage(ex);
            item.Error = ex;

            // Checks only the exception and its direct inner exception, not deeper causes.
            bool isNetworkError = SoapHandler.IsNetworkError(ex)
                || (ex.InnerException != null && SoapHandler.IsNetworkError(ex.InnerException));

            // Update processing status
            item.Status = FileActivityStatus.Retrying;
            // Network failures are marked separately so retries can tell them apart from generic
            // ones.
            item.FailureKind = isNetworkError ? FileActivityFailureKind.Network : FileActivityFailureKind.Generic;

            // Common failure settings
            ++item.FailedAttempts;

            // Respect architecture in FileSystemWatcher (background processing)
            if (item.IsFSW)
            {
                // Update retry time
                item.LastFailedAttemptTime = DateTime.Now;

                // FailedAttempts has already been incremented, so the first failure counts as 1.
                // Attempts 1 and 2 retry after 1 minute, attempts 3 to 5 after 5 minutes, and
                // attempt 6 and later after 30 minutes, while the status stays Retrying.
                if (item.FailedAttempts < 3)
                {
                    // Attempt again in 1 min
                    item.NextAttempTime = DateTime.Now.AddMinutes(1);
                }
                else if (item.FailedAttempts < 6)
                {
                    // Attempt again in 5 min
                    item.NextAttempTime = DateTime.Now.AddMinutes(5);
                }
                else
                {
                    // Attempt again in 30 min
                    item.NextAttempTime = DateTime.Now.AddMinutes(30);
                }
            }
            else
            {
                // Set last processing time
                item.LastFailedAttemptTime = DateTime.Now;
                // Final status - failed unless expired
                item.Status = exceptionStatus == FileActivityStatus.Expired ? FileActivityStatus.Expired : FileActivityStatus.Failed;
            }
        }

        #region Overrides pattern

        /// <summary>
        /// Reports whether ProcessMain is running, together with the item's own ToString.
        /// </summary>
        public override string ToString()
        {
            return String.Format("IsRunning - {0}, Item - {1}", isRunning, Item);
        }

        #endregion

        #region Pure virtual fucntion

        /// <summary>
        /// Process activity item
        /// </summary>
        protected abstract void Process();

        #endregion
    }
}
