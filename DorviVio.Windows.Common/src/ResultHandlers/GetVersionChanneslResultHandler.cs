/*
 * Copies the version-channel list from a GetVersionChannelsResult into a SoapResult.
 */
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetVersionChanneslResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            // Only the payload is copied and the server's code and message are not. A reply of
            // another type returns an empty SoapResult rather than an error.
            if (serverResponse is GetVersionChannelsResult)
            {
                var resultFromServer = (GetVersionChannelsResult)serverResponse;

                result.Result = resultFromServer?.Result;
            }

            return result;
        }
    }
}
