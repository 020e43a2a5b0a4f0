/*
 * Maps a delete reply from the storage service into a DeleteSoapResult. It carries a prompt
 * message in every case, plus either the background operation id and event id on a zero code or
 * the server's error fields.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class DeleteResultHandler : Soap.SoapResultHandler
    {
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResults.DeleteSoapResult();

            // The same response is cast three ways: the PromptResult view supplies the shared
            // code, error and prompt fields, and the file or folder view supplies EventId.
            var promptResult = serverResponse as EsStorage.PromptResult;
            var deleteFileResult = serverResponse as EsStorage.DeleteFileResult;
            var deleteFolderResult = serverResponse as EsStorage.DeleteFolderResult;
            if (promptResult != null)
            {
                if (promptResult.ResultCode == 0)
                {
                    result.BackgroundOperationId = (promptResult.BackgroundOperationId ?? System.Guid.Empty);
                    result.EventId = deleteFileResult != null ? deleteFileResult.EventId : deleteFolderResult.EventId;
                }
                else
                {
                    result.ErrorCode = promptResult.ResultCode;
                    result.ErrorMessage = promptResult.ErrorMessage;
                    result.ErrorDetails = promptResult.ErrorDetails;
                }

                // PromptMessage is copied in both the success and the error branch.
                result.PromptMessage = promptResult.PromptMessage;
            }
            else if (serverResponse is string)
                Soap.DorviVioSoapHandler.ParseDorviVioSoapResult((serverResponse?.ToString() ?? ""), result);

            // A string response has already been parsed by
            // DorviVioSoapHandler.ParseDorviVioSoapResult; null or any other type arrives here
            // with default fields.
            return result;
        }
    }
}
