/*
 * Converts a shared-path lookup reply into a GetSharedPathSoapResult. On a zero code it holds the
 * drive id, drive name, path and shared flag; otherwise it holds the server's error fields.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetSharedPathResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GetSharedPathSoapResult();

            // A string response is parsed into the same result by
            // DorviVioSoapHandler.ParseDorviVioSoapResult; null or any other type returns it with
            // default fields.
            if (serverResponse is EsShare2.GetSharedPathResult spResult)
            {
                if (spResult.ResultCode == 0)
                {
                    // Result gets the fixed text "0;" on success, while the remaining fields carry
                    // the data.
                    result.Result = "0;";
                    result.DriveId = spResult.DriveId;
                    result.DriveName = spResult.DriveName;
                    result.Path = spResult.Path;
                    result.IsShared = spResult.IsShared;
                }
                else
                {
                    result.ErrorCode = spResult.ResultCode;
                    result.ErrorMessage = spResult.ErrorMessage;
                    result.ErrorDetails = spResult.ErrorDetails;
                }
            }
            else if (serverResponse is string)
                DorviVioSoapHandler.ParseDorviVioSoapResult((serverResponse?.ToString() ?? ""), result);

            return result;
        }
    }
}
