/*
 * Builds a GetOAuthProvidersSoapResult from the server's provider list. A reply counts as
 * successful only when its code is zero and the list is present.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetOAuthProvidersResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GetOAuthProvidersSoapResult();

            if (serverResponse is GetOAuthProvidersResult)
            {
                var resultFromServer = (GetOAuthProvidersResult)serverResponse;

                // A zero code with a null Result also takes the error branch. In that case the
                // caller gets ErrorCode 0 with the server's message and no list.
                if (resultFromServer.ResultCode == 0 && resultFromServer.Result != null)
                {
                    result.Result = resultFromServer.Result;
                }
                else
                {
                    result.ErrorCode = resultFromServer.ResultCode;
                    result.ErrorMessage = resultFromServer.ErrorMessage;
                    result.ErrorDetails= resultFromServer.ErrorDetails;
                }
            }
            else
            {
                // Other reply types, and null, are reported as -10000 with the reply's text as the
                // message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
