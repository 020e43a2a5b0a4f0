/*
 * Wraps a track-changes item creation reply in a plain SoapResult, copying the error fields and
 * Result without checking the code, so success and failure arrive in the same fields.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CreateTrackChangesItemResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc/>
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var soapResult = new SoapResults.SoapResult();

            var result = serverResponse as EsTrackChanges.CreateTrackChangesItemsResult;
            if (result != null)
            {
                soapResult.ErrorCode = result.ResultCode;
                soapResult.ErrorMessage = result.ErrorMessage;
                soapResult.ErrorDetails = result.ErrorDetails;

                soapResult.Result = result.Result;
            }
            else
            {
                // Null or unexpected responses get the code -10000, with their text form, or an
                // empty string for null, as the message.
                soapResult.ErrorCode = -10000;
                soapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return soapResult;
        }
    }
}
