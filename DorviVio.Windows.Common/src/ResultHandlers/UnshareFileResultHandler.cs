/*
 * Keeps a string reply starting with "1;" whole as Result. This is a different success marker from
 * the "0;" the other string handlers test for, and everything else goes to
 * ParseDorviVioSoapResult.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class UnshareFileResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            string stringResult = serverResponse as string;
            if (stringResult != null && stringResult.StartsWith("1;"))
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
