/*
 * Wraps a track-changes item lookup reply in a plain SoapResult, copying the error fields and
 * Result with no check of the code, so callers must inspect ErrorCode themselves.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetTrackChangesItemResultHandler : Soap.SoapResultHandler
    {
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var soapResult = new SoapResults.SoapResult();

            var result = serverResponse as EsTrackChanges.GetTrackChangesItemResult;
            if (result != null)
            {
                soapResult.ErrorCode = result.ResultCode;
                soapResult.ErrorMessage = result.ErrorMessage;
                soapResult.ErrorDetails = result.ErrorDetails;

                soapResult.Result = result.Result;
            }
            else
            {
                // Null or unexpected responses get -10000, with their text form, or an empty
                // string for null, as the message.
                soapResult.ErrorCode = -10000;
                soapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return soapResult;
        }
    }
}
