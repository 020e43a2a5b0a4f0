/*
 * Turns the share service's zip reply into a GuidSoapResult whose Result is the guid parsed from
 * the reply's Result string, or whose error fields hold the server's code and messages.
 */
using System;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ZipSharedFilesResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GuidSoapResult();

            var csResult = serverResponse as EsShare2.ZipFilesResult;
            if (csResult != null)
            {
                // A zero code with a null string counts as failure, so ErrorCode 0 and the error
                // fields are copied.
                if (csResult.ResultCode == 0 && csResult.Result != null)
                {
                    var id = Guid.Empty;
                    // TryParse does not throw. Text that is not a guid leaves Guid.Empty, so a
                    // zero code with bad text reports success with an empty guid.
                    Guid.TryParse(csResult.Result, out id);
                    result.Result = id;
                }
                else
                {
                    result.ErrorCode = csResult.ResultCode;
                    result.ErrorMessage = csResult.ErrorMessage;
                    result.ErrorDetails = csResult.ErrorDetails;
                }
            }
            else
            {
                // Null or any other response type gets -10000, with its text form as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return result;
        }
    }
}
