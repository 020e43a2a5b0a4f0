/*
 * Turns the server's reply to a cancel request into a CancelOperationSoapResult. A YesNoResult
 * with code zero yields its Result flag, a nonzero code yields the server's error fields, and any
 * other reply becomes error -10000.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CancelOperationResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new CancelOperationSoapResult();
            if (serverResponse is YesNoResult)
            {
                var resultFromServer = (YesNoResult)serverResponse;

                // Code zero means success. When an error is copied instead, Result is left unset.
                if (resultFromServer.ResultCode == 0)
                {
                    result.Result = resultFromServer.Result;
                }
                else
                {
                    result.ErrorCode = resultFromServer.ResultCode;
                    result.ErrorMessage = resultFromServer.ErrorMessage;
                    result.ErrorDetails= resultFromServer.ErrorDetails;
                }
            }
            else
            {
                // A null reply also fails the type test and lands here, and the message is the
                // reply's text form.
                result.ErrorCode = -10000;
                result.ErrorMessage = $"{serverResponse}";
            }

            return result;
        }
    }
}
