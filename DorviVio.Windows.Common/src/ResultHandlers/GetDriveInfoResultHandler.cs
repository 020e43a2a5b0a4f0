/*
 * Converts a drive-info reply into a GetDriveInfoSoapResult that holds the drive data on a zero
 * result code, or the server's error fields otherwise.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetDriveInfoResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GetDriveInfoSoapResult();

            // A string response is parsed into the same result by
            // DorviVioSoapHandler.ParseDorviVioSoapResult; null or any other type returns it with
            // default fields.
            if (serverResponse is EsStorage.GetDriveInfoResult sResult)
            {
                if (sResult.ResultCode == 0)
                    result.Result = sResult.Result;
                else
                {
                    result.ErrorCode = sResult.ResultCode;
                    result.ErrorMessage = sResult.ErrorMessage;
                    result.ErrorDetails = sResult.ErrorDetails;
                }
            }
            else if (serverResponse is string)
                DorviVioSoapHandler.ParseDorviVioSoapResult((serverResponse?.ToString() ?? ""), result);

            return result;
        }
    }
}
