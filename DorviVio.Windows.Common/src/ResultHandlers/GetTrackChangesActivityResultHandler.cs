/*
 * Copies a track-changes activity reply into a plain SoapResult field by field, in the same shape
 * as the other track-changes handlers.
 */
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetTrackChangesActivityResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is GetTrackChangesActivityResult)
            {
                var resultFromServer = (GetTrackChangesActivityResult)serverResponse;

                // Code and payload are always copied together. A reader of Result must first check
                // ErrorCode.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails= resultFromServer.ErrorDetails;
                result.Result = resultFromServer.Result;
            }
            else
            {
                // A reply of another type, or null, gives -10000 with its text as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
