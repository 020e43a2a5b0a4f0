/*
 * Turns a distinct-shared-storages reply into a GetCopyFromSharedStoragesSoapResult whose Result
 * is a list copy of the server array, or whose error fields hold the server's code and messages.
 */
using DorviVio.Windows.Common.SoapResults;
using System.Linq;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// Class GetCopyFromSharedStoragesResultHandler
    /// </summary>
    public class GetCopyFromSharedStoragesResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc cref="Soap.SoapResultHandler.HandleResult"/>
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GetCopyFromSharedStoragesSoapResult();

            var csResult = serverResponse as EsShare2.GetDistinctSharedStoragesResult;
            if (csResult != null)
            {
                // Success needs both a zero code and a non-null array. A zero code with a null
                // array takes the error branch, so ErrorCode stays 0 and Result is left unset.
                if (csResult.ResultCode == 0 && csResult.Result != null)
                    result.Result = csResult.Result.ToList();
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
