/*
 * Maps the reply of a share extension to a SoapResult. A typed reply's code and messages are
 * copied and also joined into Result. A string reply is kept when it starts with "0;" and is
 * otherwise parsed by ParseDorviVioSoapResult.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ExtendShareResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            ShareExtendResult shareResult = serverResponse as ShareExtendResult;
            if (shareResult != null)
            {
                result = new SoapResult
                {
                    ErrorCode = shareResult.ResultCode,
                    ErrorMessage = shareResult.ErrorMessage,
                    ErrorDetails = shareResult.ErrorDetails
                };
                // Result takes the form "code;message;details", so a failure with code 4, message
                // "m" and no details gives "4;m;".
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
