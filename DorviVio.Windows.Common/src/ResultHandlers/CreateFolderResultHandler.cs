/*
 * Turns a folder-creation reply from the storage service into an EventIdSoapResult. On a zero
 * result code it carries the background operation id and the event id; otherwise it carries the
 * server's code, message and details.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CreateFolderResultHandler : Soap.SoapResultHandler
    {
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResults.EventIdSoapResult();

            var csResult = serverResponse as EsStorage.CreateFolderResult;
            // Null or any other response type returns early with the generic SOAP call error code
            // and a fixed message, not an exception.
            if (csResult == null)
            {
                result.ErrorCode = Soap.SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR;
                result.ErrorMessage = "Unexpected server response.";
                return result;
            }
            if (csResult.ResultCode == 0)
            {
                // A missing operation id becomes Guid.Empty, so callers never see null here.
                result.BackgroundOperationId = (csResult.BackgroundOperationId ?? System.Guid.Empty);
                result.EventId = csResult.EventId;
            }
            else
            {
                result.ErrorCode = csResult.ResultCode;
                result.ErrorMessage = csResult.ErrorMessage;
                result.ErrorDetails = csResult.ErrorDetails;
            }

            return result;
        }
    }
}
