/*
 * Copies a GetBackupScheduleResult into a plain SoapResult without judging success, leaving
 * callers to read ErrorCode.
 */
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetBackupScheduleResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is GetBackupScheduleResult)
            {
                var resultFromServer = (GetBackupScheduleResult)serverResponse;

                // All four fields are copied whatever the code, so Result is filled even when
                // ErrorCode is nonzero.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails = resultFromServer.ErrorDetails;
                result.Result = resultFromServer.Result;
            }
            else
            {
                // A reply of another type, or null, gets -10000 and its text as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
