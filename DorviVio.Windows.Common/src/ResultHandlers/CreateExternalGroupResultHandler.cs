/*
 * Unwraps the integer reply to a create-external-group call into a plain SoapResult. The integer
 * goes into Result on success; otherwise the server's error fields are copied.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// A reply of another type, or null, becomes the wrong-response error (-10000).
    /// </summary>
    public class CreateExternalGroupResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            // The as-cast yields null both for a null reply and for any other type, so one check
            // covers both cases.
            var swsResult = serverResponse as IntegerResult;

            var result = new SoapResult();
            if (swsResult == null) return GetWrongSoapResult(result, serverResponse);
            // Only code zero copies the integer; on any other code, Result stays unset.
            if (swsResult.ResultCode == 0)
            {
                result.Result = swsResult.Result;
            }
            else
            {
                result.ErrorCode = swsResult.ResultCode;
                result.ErrorMessage = swsResult.ErrorMessage;
                result.ErrorDetails = swsResult.ErrorDetails;
            }


            return result;
        }
    }
}
