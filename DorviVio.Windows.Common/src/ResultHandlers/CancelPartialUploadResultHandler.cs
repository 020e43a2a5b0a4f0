/*
 * Maps the reply to a partial-upload cancel onto the same CancelOperationSoapResult shape used for
 * operation cancels. Only a zero ResultCode passes the server's Result flag through; other codes
 * pass along code, message and details.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CancelPartialUploadResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new CancelOperationSoapResult();
            // Anything that is not a YesNoResult, null included, goes to the -10000 branch below.
            if (serverResponse is YesNoResult)
            {
                var resultFromServer = (YesNoResult)serverResponse;

                if (resultFromServer.ResultCode == 0)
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
                // -10000 marks a reply of the wrong type, and its ToString text becomes the
                // message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
