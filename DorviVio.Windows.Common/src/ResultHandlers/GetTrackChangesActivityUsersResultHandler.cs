/*
 * Maps the track-changes activity-users reply onto a plain SoapResult, keeping the server's code,
 * message, details and user data unchanged.
 */
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetTrackChangesActivityUsersResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is GetTrackChangesActivityUsersResult)
            {
                var resultFromServer = (GetTrackChangesActivityUsersResult)serverResponse;

                // The fields are copied whether or not ResultCode is zero.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails= resultFromServer.ErrorDetails;
                result.Result = resultFromServer.Result;
            }
            else
            {
                // When the reply is not a GetTrackChangesActivityUsersResult, null included,
                // -10000 is set and the message is the reply's text.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
