/*
 * Maps the reply of an upload-request creation to a SoapResult. A typed reply becomes a
 * CreateUploadRequestSoapResult whose Result repeats its code and messages as one
 * semicolon-separated string. A string reply is kept as it is when it starts with "0;" and is
 * otherwise handed to ParseDorviVioSoapResult.
 */
using System.Linq;

using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class CreateUploadRequestResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            CreateUploadRequestResult startUploadResult = serverResponse as CreateUploadRequestResult;
            if (startUploadResult != null)
            {
                result = new CreateUploadRequestSoapResult
                {
                    ErrorCode = startUploadResult.ResultCode,
                    ErrorMessage = startUploadResult.ErrorMessage,
                    ErrorDetails = startUploadResult.ErrorDetails,
                    FolderUrl = startUploadResult.FolderPath
                };
                if (startUploadResult.Errors != null && startUploadResult.Errors.Length > 0)
                {
                    (result as CreateUploadRequestSoapResult).Errors = startUploadResult.Errors.ToList();
                }
                // Null parts concatenate as empty text, so code 0 with no messages gives "0;;".
                result.Result = result.ErrorCode + ";" + result.ErrorMessage + ";" + result.ErrorDetails;
            }
            else
            {
                string stringResult = serverResponse as string;
                if (stringResult != null && stringResult.StartsWith("0;"))
                {
                    result.Result = stringResult;
                }
                else
                {
                    // Null replies, other reply types and strings not starting with "0;" all land
                    // here and fill the plain SoapResult created at the top.
                    DorviVioSoapHandler.ParseDorviVioSoapResult(stringResult, result);
                }
            }
            return result;
        }
    }
}
