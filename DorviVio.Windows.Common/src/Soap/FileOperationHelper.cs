/*
 * Polls a server-side file operation by id until it ends, reporting progress through
 * OperationStatusUpdated and then returning a result or throwing. Each pass reads the status and
 * sleeps one second: queued, active and retrying states keep polling, completed returns a
 * ProcessOperationResult, and failed, not found, deleted or revoked states throw
 * FileOperationException. Cancellation, or the operation staying Active for over five minutes,
 * sends a cancel request retried up to three times, and a timeout then throws
 * FileOperationWaitingTimeoutException. A completed AV scan that names a background operation
 * switches the helper to that id.
 */
using System;
using System.Threading;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.Soap
{
    public class FileOperationHelper
    {
        private Guid operationId = Guid.Empty;
        private CancellationToken cancellationToken = CancellationToken.None;

        private static readonly TimeSpan operationStatusUpdateDelay = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Measured from the first poll that saw Active, and reset whenever any other state is
        /// seen.
        /// </summary>
        private static readonly TimeSpan operationStatusWaitingTimeout = TimeSpan.FromMinutes(5);
        private const int OPERATION_CANCEL_MAX_ATTEMPTS = 3;

        private IOperationsApi _operationsApi;

        public event Action<OperationStatus, int> OperationStatusUpdated;

        public FileOperationHelper(IOperationsApi operationsApi, Guid operationId, CancellationToken cancellationToken)
        {
            _operationsApi = operationsApi;
            this.operationId = operationId;
            this.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Blocks the calling thread: every API task is waited on with .Result and polls are
        /// separated by Thread.Sleep.
        /// </summary>
        public ProcessOperationResult ProcessOperation()
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Cancelled before any polling: reported as finished without contacting the
                // server.
                return new ProcessOperationResult(isFinished: true);
            }

            DateTime? operationStatusWaitingStartTime = null;
            int operationCancelTryCount = 0;
            OperationStatus timeoutOperationStatus = null;
            var isPollingOperationStatus = true;

            while (isPollingOperationStatus)
            {
                // Reached on cancellation or after a timeout was recorded; a successful cancel
                // then returns unfinished for cancellation but throws for a timeout.
                if (cancellationToken.IsCancellationRequested || timeoutOperationStatus != null)
                {
                    try
                    {
                        YesNoSoapResult cancelOpResult = _operationsApi.CancelOperation(operationId).Result;
                        if (timeoutOperationStatus != null)
                        {
                            throw new FileOperationWaitingTimeoutException(timeoutOperationStatus, LocaleStrings.Instance.ErrorOperationActiveTimeout);
                        }
                        return new ProcessOperationResult(isFinished: false);
                    }
                    catch (Exception cancelOpEx)
                    {
                        GalsaRio.Log.Logger.Warn(cancelOpEx);
                        // A failed cancel counts an attempt and the loop tries again after the
                        // delay; the third failure rethrows, wrapped in the timeout exception when
                        // a timeout caused the cancel.
                        operationCancelTryCount++;
                        if (operationCancelTryCount >= OPERATION_CANCEL_MAX_ATTEMPTS)
                        {
                            if (timeoutOperationStatus != null)
                            {
                                throw new FileOperationWaitingTimeoutException(timeoutOperationStatus, LocaleStrings.Instance.ErrorOperationActiveTimeout, cancelOpEx);
                            }

                            throw;
                        }
                    }
                }
                else
                {
                    var getOpStatusResult = _operationsApi.GetOperation(operationId).Result;
                    var operationState = getOpStatusResult.Result.State;

                    if (operationState == OperationState.Active)
                    {
                        if (operationStatusWaitingStartTime == null)
                        {
                            operationStatusWaitingStartTime = DateTime.Now;
                        }
                        else
                        {
                            // E.g. Active first seen at time t and still Active at t plus 5
                            // minutes 1 second exceeds the limit; continue skips the sleep so the
                            // cancel branch runs at once.
                            if (operationStatusWaitingStartTime.Value.Add(operationStatusWaitingTimeout) < DateTime.Now)
                            {
                                timeoutOperationStatus = getOpStatusResult.Result;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        operationStatusWaitingStartTime = null;
                    }

                    isPollingOperationStatus = operationState == OperationState.Active
                        || operationState == OperationState.Queue
                        || operationState == OperationState.Retrying;

                    if (isPollingOperationStatus)
                    {
                        // Progress is reported only for queued operations; active and retrying
                        // report 0.
                        int progress = 0;
                        if (operationState == OperationState.Queue)
                        {
                            progress = getOpStatusResult.Result.Progress;
                        }
                        OperationStatusUpdated?.Invoke(getOpStatusResult.Result, progress);
                    }
                    else if (operationState == OperationState.Completed)
                    {
                        string sizeString;
                        if (getOpStatusResult.Result.OperType == OperationType.AVScan)
                        {
                            GetOperationResultSoapResult getOpResultResult = _operationsApi.GetOperationResult(operationId).Result;
                            // If the result call does not report success, isPollingOperationStatus
                            // is already false, so after one more sleep the loop ends with an
                            // unfinished result.
                            if (getOpResultResult?.IsSuccess == true)
                            {
                                // A non-empty background id replaces operationId and polling
                                // continues on that operation without the sleep.
                                if (getOpResultResult.Result?.Result?.BackgroundOperationId != null && getOpResultResult.Result.Result.BackgroundOperationId != Guid.Empty)
                                {
                                    operationId = getOpResultResult.Result.Result.BackgroundOperationId.Value;
                                    isPollingOperationStatus = true;
                                    continue;
                                }
                                // The file size as text, or null when no file info was returned.
                                sizeString = getOpResultResult.Result.ResultFileInfo?.fileSize.ToString();
                                return new ProcessOperationResult(sizeString, true, operationId);
                            }
                        }
                        else
                        {
                            // Other operation types return the status object's own Result text.
                            return new ProcessOperationResult(getOpStatusResult.Result.Result, true, operationId);
                        }
                    }
                    else if (operationState == OperationState.Failed || operationState == OperationState.NotFound || operationState == OperationState.Deleted || operationState == OperationState.Revoked)
                    {
                        // Uses the server's result text, or falls back to a message built from the
                        // state and status.
                        throw new FileOperationException(getOpStatusResult.Result,
                            getOpStatusResult.Result.Result ?? $"Operation error - {getOpStatusResult.Result.State} ({getOpStatusResult.Result.Status})");
                    }
                }

                /* Wait for some time */
                Thread.Sleep(operationStatusUpdateDelay);
            }
            // Reached when polling stops in a state not handled above, or after an unsuccessful AV
            // scan result.
            return new ProcessOperationResult(isFinished: false);
        }
    }
}
