/*
 * Maps a session-creation reply into a CreateSessionSoapResult, copying the result code and error
 * fields whatever their values, together with the server key and an optional token guid.
 */
using System;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CreateSessionResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var soapResult = new CreateSessionSoapResult();

            var result = serverResponse as EsShare2.CreateSessionResult;
            if (result != null)
            {
                soapResult.ErrorCode = result.ResultCode;
                soapResult.ErrorMessage = result.ErrorMessage;
                soapResult.ErrorDetails = result.ErrorDetails;
                soapResult.ServerKey = result.Key;
                // Token stays null when Result is null or empty; any other text must be in a form
                // Guid.Parse accepts.
                soapResult.Token = !string.IsNullOrEmpty(result.Result) ? Guid.Parse(result.Result) : (Guid?)null;
            }
            else
            {
                // Null or any other response type gets the code -10000, with its text form as the
                // message.
                soapResult.ErrorCode = -10000;
                soapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return soapResult;
        }
    }
}
