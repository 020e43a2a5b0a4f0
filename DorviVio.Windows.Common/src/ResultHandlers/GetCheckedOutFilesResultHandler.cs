/*
 * Extracts the checked-out-files list and error message from a GetCheckedOutFilesResult into a
 * SoapResult.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetCheckedOutFilesResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            // Because the result starts as null, any other reply type (or null) returns null
            // rather than an error result, so callers must check for it.
            SoapResult result = null;
            if (serverResponse is GetCheckedOutFilesResult)
            {
                var resultFromServer = (GetCheckedOutFilesResult)serverResponse;

                result = new SoapResult();
                result.Result = resultFromServer.Result;
                // Only Result and ErrorMessage are copied; no code or details reach the caller.
                result.ErrorMessage = resultFromServer.ErrorMessage;
            }

            return result;
        }
    }
}
