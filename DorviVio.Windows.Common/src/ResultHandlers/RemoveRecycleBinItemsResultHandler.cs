/*
 * Turns a recycle-bin removal reply into a GuidSoapResult whose Result is the background operation
 * id, or whose error fields hold the server's code and messages.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class RemoveRecycleBinItemsResultHandler : Soap.SoapResultHandler
    {
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResults.GuidSoapResult();

            var csResult = serverResponse as EsStorage.RemoveRecycleBinItemsResult;
            if (csResult != null)
            {
                // Success needs a zero code, a true Result flag and a non-null operation id. If
                // the flag or the id fails while the code is zero, the error branch runs, so
                // ErrorCode stays 0 and Result is unset.
                if (csResult.ResultCode == 0 && csResult.Result && csResult.BackgroundOperationId != null)
                    result.Result = (csResult.BackgroundOperationId ?? System.Guid.Empty);
                else
                {
                    result.ErrorCode = csResult.ResultCode;
                    result.ErrorMessage = csResult.ErrorMessage;
                    result.ErrorDetails = csResult.ErrorDetails;
                }
            }
            else
            {
                // Null or any other response type gets -10000, with its text form as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return result;
        }
    }
}
