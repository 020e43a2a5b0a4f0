/*
 * Maps the reply of a background-operation status query to a GetOperationStatusSoapResult. A typed
 * reply with code 0 and a Result hands that Result over; otherwise its code and messages are
 * copied. Any other reply becomes error -10000 carrying the reply's text.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the storage-GetOperationStatus method.
    /// </summary>
    public class GetOperationStatusResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetOperationStatusSoapResult getOperationStatusSoapResult = new GetOperationStatusSoapResult();

            GetOperationStatusResult result = serverResponse as GetOperationStatusResult;
            if (result != null)
            {
                // Code 0 with a null Result takes the error branch, so the caller sees ErrorCode 0
                // and no Result.
                if (result.ResultCode == 0 && result.Result != null)
                {
                    getOperationStatusSoapResult.Result = result.Result;
                }
                else
                {
                    getOperationStatusSoapResult.ErrorCode = result.ResultCode;
                    getOperationStatusSoapResult.ErrorMessage = result.ErrorMessage;
                    getOperationStatusSoapResult.ErrorDetails = result.ErrorDetails;
                }
            }
            else
            {
                getOperationStatusSoapResult.ErrorCode = -10000;
                // A null reply gives an empty message through the ?? fallback.
                getOperationStatusSoapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }
            return getOperationStatusSoapResult;
        }
    }
}
