/*
 * Converts a shared-path creation reply into a CreateSharedPathSoapResult that holds the link and
 * result on a zero code, or the server's error fields otherwise.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CreateSharedPathResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new CreateSharedPathSoapResult();

            // The typed reply is checked first. A plain string response is parsed into the same
            // result by DorviVioSoapHandler.ParseDorviVioSoapResult. Null or any other type
            // returns the new result with its fields at their defaults.
            if (serverResponse is EsStorage.CreateSharedPathResult csResult)
            {
                if (csResult.ResultCode == 0)
                {
                    result.Link = csResult.Link;
                    result.Result = csResult.Result;
                }
                else
                {
                    result.ErrorCode = csResult.ResultCode;
                    result.ErrorMessage = csResult.ErrorMessage;
                    result.ErrorDetails = csResult.ErrorDetails;
                }
            }
            else if (serverResponse is string)
                DorviVioSoapHandler.ParseDorviVioSoapResult((serverResponse?.ToString() ?? ""), result);

            return result;
        }
    }
}
