/*
 * Copies a StartBackupResult into a plain SoapResult, code and payload together.
 */
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class StartBackupResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is StartBackupResult)
            {
                var resultFromServer = (StartBackupResult)serverResponse;

                // No zero-code test is made, so Result is set even on failure.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails = resultFromServer.ErrorDetails;
                result.Result = resultFromServer.Result;
            }
            else
            {
                // A wrong type, or null, gives -10000 with the reply's text.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
