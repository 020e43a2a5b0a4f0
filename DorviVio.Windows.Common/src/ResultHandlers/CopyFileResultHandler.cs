/*
 * Converts a CopyFileResult into a GuidSoapResult whose Result is the id of the background copy
 * the server started. Error codes and a wrong reply type are reported in ErrorCode instead.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CopyFileResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GuidSoapResult();
            if (serverResponse is CopyFileResult)
            {
                var resultFromServer = (CopyFileResult)serverResponse;

                if (resultFromServer.ResultCode == 0)
                {
                    // A success that carries no id gives Guid.Empty, which callers cannot tell
                    // apart from an empty id sent by the server.
                    result.Result = resultFromServer.BackgroundOperationId ?? System.Guid.Empty;
                }
                else
                {
                    result.ErrorCode = resultFromServer.ResultCode;
                    result.ErrorMessage = resultFromServer.ErrorMessage;
                    result.ErrorDetails = resultFromServer.ErrorDetails;
                }
            }
            else
            {
                // Any other reply type, or null, is reported as -10000 with the reply's text as
                // the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
