/*
 * Reports a workflow call's ESResult as a SoapResult whose Result is the whole server object, not
 * a nested field.
 */
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetWorkflowsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();
            if (serverResponse is ESResult)
            {
                var resultFromServer = (ESResult)serverResponse;

                // The error fields are copied and Result is set regardless of the code. Result
                // must therefore be read as an ESResult after checking ErrorCode.
                result.ErrorCode = resultFromServer.ResultCode;
                result.ErrorMessage = resultFromServer.ErrorMessage;
                result.ErrorDetails= resultFromServer.ErrorDetails;
                result.Result = resultFromServer;
            }
            else
            {
                // A reply of another type, or null, becomes -10000 with its text as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
