/*
 * Reads a YesNoResult from a copy-from-shared request and returns the background operation id as a
 * GuidSoapResult, or the server's error fields.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CopyItemsFromSharedResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GuidSoapResult();
            if (serverResponse is YesNoResult)
            {
                var resultFromServer = (YesNoResult)serverResponse;

                // Success is decided by the boolean Result rather than by ResultCode. A false flag
                // therefore copies the code and message as they came, whatever the code is.
                if (resultFromServer.Result)
                {
                    // A missing id on success becomes Guid.Empty.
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
                // Replies that are not a YesNoResult, and null, become -10000.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
