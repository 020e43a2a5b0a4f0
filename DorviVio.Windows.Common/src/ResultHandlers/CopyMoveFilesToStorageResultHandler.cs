/*
 * Turns the reply of a storage copy/move request into a GuidSoapResult that carries the identifier
 * of the background operation it started. A typed reply with code 0 and a Result string gives that
 * string parsed as a Guid. Any other typed reply passes its code and messages through, and
 * anything else becomes the -10000 error.
 */
using System;

using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the storage-CopyMoveFilesToStorage method.
    /// </summary>
	public class CopyMoveFilesToStorageResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GuidSoapResult soapResult = new GuidSoapResult();

            CopyMoveFilesToStorageResult result = serverResponse as CopyMoveFilesToStorageResult;
            if (result != null)
            {
                if (result.ResultCode == 0 && result.Result != null)
                {
                    Guid backgroundOperationId = Guid.Empty;
                    // If the string does not parse, TryParse leaves Guid.Empty, and that value is
                    // stored without any error being set.
                    Guid.TryParse(result.Result, out backgroundOperationId);
                    soapResult.Result = backgroundOperationId;
                }
                else
                {
                    soapResult.ErrorCode = result.ResultCode;
                    soapResult.ErrorMessage = result.ErrorMessage;
                    soapResult.ErrorDetails = result.ErrorDetails;
                }
            }
            else
            {
                soapResult.ErrorCode = -10000;
                soapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }
            return soapResult;
        }
    }
}
