/*
 * Converts a search reply into a SoapResult that keeps the whole reply as Result in both outcomes,
 * and copies the error fields when the result code is nonzero.
 */
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetSearchResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();

            var csResult = serverResponse as EsSearch.SearchResult;
            // A null or differently typed response returns early with the generic SOAP call error
            // code and a fixed message.
            if (csResult == null)
            {
                result.ErrorCode = Soap.SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR;
                result.ErrorMessage = "Unexpected server response.";
                return result;
            }
            if (csResult.ResultCode == 0)
                result.Result = csResult;
            else
            {
                result.ErrorCode = csResult.ResultCode;
                result.ErrorMessage = csResult.ErrorMessage;
                result.ErrorDetails = csResult.ErrorDetails;
                result.Result = csResult;
            }

            return result;
        }
    }
}
