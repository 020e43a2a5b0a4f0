/*
 * Maps the reply of an internal share to a SoapResult. A typed reply's code and messages are
 * copied and also rebuilt into Result as "code;message;details". A string reply starting with "0;"
 * is kept whole, and anything else is handed to ParseDorviVioSoapResult.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ShareInternalResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            ShareInternalResult shareResult = serverResponse as ShareInternalResult;
            if (shareResult != null)
            {
                result = new SoapResult
                {
                    ErrorCode = shareResult.ResultCode,
                    ErrorMessage = shareResult.ErrorMessage,
                    ErrorDetails = shareResult.ErrorDetails
                };
                // Result is built whatever the code, so a success with no messages reads "0;;".
                result.Result = result.ErrorCode + ";" + result.ErrorMessage + ";" + result.ErrorDetails;
            }
            else
            {
                string stringResult = serverResponse as string;
                if (stringResult != null && stringResult.StartsWith("0;"))
                {
                    result.Result = stringResult;
                }
                else
                {
                    DorviVioSoapHandler.ParseDorviVioSoapResult(stringResult, result);
                }
            }
            return result;
        }
    }
}
