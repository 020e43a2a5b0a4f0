/*
 * Turns a reply to a background-operation result query into a GetOperationResultSoapResult,
 * storing the whole reply as Result on success and the server's error fields otherwise.
 */
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetOperationResultResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var soapResult = new GetOperationResultSoapResult();

            var result = serverResponse as EsShare2.GetOperationResultResult;
            if (result != null)
            {
                // Success needs a zero code and a non-null Result. A zero code with a null Result
                // takes the error branch, so ErrorCode stays 0 and Result is not set.
                if (result.ResultCode == 0 && result.Result != null)
                {
                    soapResult.Result = result;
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
                // Null or any other response type gets -10000, with the response text as the
                // message.
                soapResult.ErrorCode = -10000;
                soapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }
    
            return soapResult;
        }
    }
}
