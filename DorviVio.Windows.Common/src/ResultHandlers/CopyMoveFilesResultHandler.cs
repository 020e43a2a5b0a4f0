/*
 * Turns the reply to a copy-or-move of files into a GuidSoapResult carrying the id of the
 * background operation. It follows the same zero-code-means-success rule as the copy-file handler.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CopyMoveFilesResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GuidSoapResult();
            if (serverResponse is CopyMoveFilesResult)
            {
                var resultFromServer = (CopyMoveFilesResult)serverResponse;

                // Zero is success. For example, code 0 with a null id gives Guid.Empty, while code
                // 5 ignores the id and copies code 5 with its message and details.
                if (resultFromServer.ResultCode == 0)
                {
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
                // A wrong reply type, or null, gives error -10000.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
