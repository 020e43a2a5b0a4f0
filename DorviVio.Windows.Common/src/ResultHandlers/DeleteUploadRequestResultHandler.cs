/*
 * Maps a string reply to a SoapResult. A reply starting with "0;" is kept whole as Result, and
 * anything else, including null or a non-string, goes to ParseDorviVioSoapResult.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class DeleteUploadRequestResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            string stringResult = serverResponse as string;
            if (stringResult != null && stringResult.StartsWith("0;"))
            {
                result.Result = stringResult;
            }
            else
            {
                DorviVioSoapHandler.ParseDorviVioSoapResult(stringResult, result);
            }
            return result;
        }
    }
}
