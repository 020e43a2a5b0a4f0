/*
 * Turns an upload-request reply, typed as CreateUploadRequestResult, into a
 * CreateUploadRequestSoapResult. It carries the folder path as FolderUrl, any per-item errors, and
 * a summary string in Result.
 */
using System.Linq;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class UpdateUploadRequestResultHandler: SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();

            // Other responses, null included, go to the inherited GetWrongSoapResult, whose return
            // value replaces the plain SoapResult.
            if (serverResponse is EsShare2.CreateUploadRequestResult ur)
            {
                result = new CreateUploadRequestSoapResult()
                {
                    ErrorCode = ur.ResultCode,
                    ErrorMessage = ur.ErrorMessage,
                    ErrorDetails = ur.ErrorDetails,
                    FolderUrl = ur.FolderPath
                };

                // Errors stays unset when the server list is null or empty.
                if (ur.Errors != null && ur.Errors.Length > 0)
                {
                    ((CreateUploadRequestSoapResult)result).Errors = ur.Errors.ToList();
                }

                // Result joins the code, message and details with semicolons; for example, code 0
                // with a null message and null details gives "0;;".
                result.Result = $"{result.ErrorCode};{result.ErrorMessage};{result.ErrorDetails}";
            }
            else
                result = GetWrongSoapResult(result, serverResponse);
            
            return result;
        }
    }
}
