/*
 * Maps the reply of a storage move to a SoapResult. A typed reply gives an EventIdSoapResult on
 * success or a plain error result on failure. Any other reply goes through the base string parser,
 * after which the "move to itself" error is treated as success.
 */
using System;

using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the storage-MoveFile method.
    /// </summary>
    public class MoveFileResultHandler : StorageMethodResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult returnResult = null;

            MoveFileResult result = serverResponse as MoveFileResult;
            if (result != null)
            {
                if (result.ResultCode == 0)
                {
                    // A missing BackgroundOperationId becomes Guid.Empty.
                    returnResult = new EventIdSoapResult{ BackgroundOperationId = result.BackgroundOperationId ?? Guid.Empty, EventId = result.EventId };
                }
                else
                {
                    returnResult = new SoapResult
                    {
                        ErrorCode = result.ResultCode,
                        ErrorMessage = result.ErrorMessage,
                        ErrorDetails = result.ErrorDetails
                    };
                }
            }
            else
            {
                // The base handler casts the reply to string, so this path expects a string reply.
                returnResult = base.HandleResult(serverResponse);
                // Only code 3 with exactly this message, compared ignoring case, is cleared;
                // Result is left as the base handler set it.
                if (returnResult != null && returnResult.ErrorCode == 3 && !string.IsNullOrEmpty(returnResult.ErrorMessage) && returnResult.ErrorMessage.Equals("Cannot move file/folder to itself!", StringComparison.CurrentCultureIgnoreCase))
                {
                    returnResult.ErrorCode = 0;
                    returnResult.ErrorMessage = null;
                    returnResult.ErrorDetails = null;
                }
            }

            return returnResult;
        }
    }
}
