/*
 * Converts a history reply into a SoapResult whose Result is the reply object itself, and copies
 * the error fields when the result code is nonzero.
 */
using System.Linq;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetHistoryResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();

            var csResult = serverResponse as EsHistory.GetHistoryResult;
            // A null or differently typed response returns early with the generic SOAP call error
            // code and a fixed message.
            if (csResult == null)
            {
                result.ErrorCode = Soap.SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR;
                result.ErrorMessage = "Unexpected server response.";
                return result;
            }
            if (csResult.ResultCode == 0)
            {
                // Each item's LastAccessedAt is converted to local time before the reply is handed
                // on.
                csResult.Result.ToList().ForEach(item => { item.LastAccessedAt = item.LastAccessedAt.ToLocalTime(); });
                result.Result = csResult;
            }
            else
            {
                result.ErrorCode = csResult.ResultCode;
                result.ErrorMessage = csResult.ErrorMessage;
                result.ErrorDetails = csResult.ErrorDetails;
                // The reply is kept as Result in the error branch too, so callers receive it in
                // either case.
                result.Result = csResult;
            }

            return result;
        }
    }
}
