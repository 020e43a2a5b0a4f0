/*
 * Turns a track-changes items reply into a plain SoapResult by copying its four fields, leaving
 * the success check to callers.
 */
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetTrackChangesItemsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is GetTrackChangesItemsResult)
            {
                var resultFromServer = (GetTrackChangesItemsResult)serverResponse;

                // A nonzero code still comes with whatever Result the server sent.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails= resultFromServer.ErrorDetails;
                result.Result = resultFromServer.Result;
            }
            else
            {
                // Any other type, or null, yields -10000 with the reply's text.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
