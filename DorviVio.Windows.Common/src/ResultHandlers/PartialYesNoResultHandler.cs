/*
 * Maps a partial yes/no reply from the storage service into a PartialYesNoSoapResult, copying the
 * code, error fields, Result, SuccessItems and background operation id whatever the code.
 */
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class PartialYesNoResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc/>
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new PartialYesNoSoapResult();

            var csResult = serverResponse as EsStorage.PartialYesNoResult;
            if (csResult != null)
            {
                // The default instance is replaced by one built in a single initializer. The code
                // is not checked here, so callers read success or failure from ErrorCode.
                result = new PartialYesNoSoapResult()
                {
                    ErrorCode = csResult.ResultCode,
                    ErrorMessage = csResult.ErrorMessage,
                    ErrorDetails = csResult.ErrorDetails,
                    Result = csResult.Result,
                    SuccessItems = csResult.SuccessItems,
                    OperationId = csResult.BackgroundOperationId
                };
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
