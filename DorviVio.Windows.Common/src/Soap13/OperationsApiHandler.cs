/*
 * Adapts the generated REST client's operation endpoints to the SOAP-style result types that
 * IOperationsApi expects. Each method turns the operation Guid into a string, awaits one ApiClient
 * call, and passes the response to GetSoapResult with a lambda that copies fields from the
 * response into the typed result. The three methods share only the injected ApiClient and need no
 * call order: GetOperation reads status and progress, CancelOperation sends the cancel request,
 * and GetOperationResult reads the finished outcome.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap13
{
    public class OperationsApiHandler : IOperationsApi
    {
        /// <summary>
        /// Set once by the constructor and used by every method in the class.
        /// </summary>
        private ApiClient _apiClient;
        public OperationsApiHandler(ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public async Task<GetOperationStatusSoapResult> GetOperation(Guid operationId)
        {
            // The id goes to the server as Guid.ToString() with no format argument, which is the
            // hyphenated 36-character form.
            var oRes = await _apiClient.OperationsGetAsync(operationId.ToString());

            return oRes.GetSoapResult<GetOperationStatusSoapResult>(result =>
            {
                // Type and Status are translated by chained comparisons, and the first match wins.
                // Several server types share one client value: TweetMine, DownloadToSavedFolder,
                // Unknown and FileUpload all become FileCopy, and ThirdPartyFileUpload becomes
                // LongPath. Any type not listed falls through to Copy. For status, Running becomes
                // Process, Canceled becomes Aborted, Failed becomes Error, and any unlisted status
                // becomes Error_Unknown. The raw status name is still kept in Status.
                result.Result = new EsShare2.OperationStatus
                {
                    Progress = oRes.Result.Progress,
                    OperationGuid = operationId,
                    OperationName = oRes.Result.Name,
                    OperType = oRes.Result.Type == UserOperationListModelType.FileCopy ? EsShare2.OperationType.FileCopy :
                        oRes.Result.Type == UserOperationListModelType.FileMove ? EsShare2.OperationType.FileMove :
                        oRes.Result.Type == UserOperationListModelType.DirMove ? EsShare2.OperationType.DirMove :
                        oRes.Result.Type == UserOperationListModelType.VersionRollback ? EsShare2.OperationType.VersionRollback :
                        oRes.Result.Type == UserOperationListModelType.RecoverTag ? EsShare2.OperationType.RecoverTag :
                        oRes.Result.Type == UserOperationListModelType.LongPath ? EsShare2.OperationType.LongPath :
                        oRes.Result.Type == UserOperationListModelType.LongPathDownload ? EsShare2.OperationType.LongPathDownload :
                        oRes.Result.Type == UserOperationListModelType.ThirdPartyFileUpload ? EsShare2.OperationType.LongPath :
                        oRes.Result.Type == UserOperationListModelType.GmailFileUpload ? EsShare2.OperationType.GmailFileUpload :
                        oRes.Result.Type == UserOperationListModelType.TweetMine ? EsShare2.OperationType.FileCopy :
                        oRes.Result.Type == UserOperationListModelType.DownloadToSavedFolder ? EsShare2.OperationType.FileCopy :
                        oRes.Result.Type == UserOperationListModelType.Unknown ? EsShare2.OperationType.FileCopy :
                        oRes.Result.Type == UserOperationListModelType.FileUpload ? EsShare2.OperationType.FileCopy :
                        oRes.Result.Type == UserOperationListModelType.ImportPart2Forward ? EsShare2.OperationType.ImportPart2Forward :
                        oRes.Result.Type == UserOperationListModelType.BgAction ? EsShare2.OperationType.BgAction :
                        EsShare2.OperationType.Copy,
                    State = oRes.Result.Status == UserOperationListModelStatus.Pending ? EsShare2.OperationState.Pending :
                        oRes.Result.Status == UserOperationListModelStatus.Running ? EsShare2.OperationState.Process :
                        oRes.Result.Status == UserOperationListModelStatus.Canceled ? EsShare2.OperationState.Aborted :
                        oRes.Result.Status == UserOperationListModelStatus.Failed ? EsShare2.OperationState.Error :
                        oRes.Result.Status == UserOperationListModelStatus.Ok ? EsShare2.OperationState.Ok :
                        oRes.Result.Status == UserOperationListModelStatus.NeedUserInput ? EsShare2.OperationState.Need_User_Input :
                        oRes.Result.Status == UserOperationListModelStatus.BlockedInErp ? EsShare2.OperationState.Blocked_In_ERP :
                        EsShare2.OperationState.Error_Unknown,
                    Status = oRes.Result.Status.ToString()
                };
            });
        }

        public async Task<YesNoSoapResult> CancelOperation(Guid operationId)
        {
            // Cancellation is a PATCH on the operation, and its boolean Result is copied directly
            // into the yes/no answer.
            var coRes = await _apiClient.OperationsPatchAsync(operationId.ToString());

            return coRes.GetSoapResult<YesNoSoapResult>(result => result.Result = coRes.Result);
        }

        public async Task<GetOperationResultSoapResult> GetOperationResult(Guid operationId)
        {
            var orRes = await _apiClient.OperationsResultAsync(operationId.ToString());

            return orRes.GetSoapResult<GetOperationResultSoapResult>(result =>
            {
                // EventIds must be non-null, because ToArray is called on it directly.
                // ResultFileInfo stays null when the response carries no Item. Otherwise the
                // item's name, size and the DateTime value of Modified are copied.
                result.Result = new EsShare2.GetOperationResultResult
                {
                    Result = new EsShare2.OperationResult
                    {
                        BackgroundOperationId = orRes.Result.BackgroundOperationId,
                        EventIds = orRes.Result.EventIds.ToArray()
                    },
                    ResultFileInfo = orRes.Item == null ? null : new EsShare2.ESFileInfo
                    {
                        fileName = orRes.Item.Name,
                        fileSize = orRes.Item.Size,
                        lastModificationTime = orRes.Item.Modified.DateTime
                    }
                };
            });
        }
    }
}
