/*
 * Converts an upload-requests reply into a GetUploadRequestsSoapResult whose Result lists each
 * server upload request wrapped in UploadRequestExtended, without reading the reply's result code.
 */
using System.Linq;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// class GetUploadRequestsResultHandler
    /// </summary>
    public class GetUploadRequestsResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc cref="Soap.SoapResultHandler.HandleResult"/>
        public override SoapResult HandleResult(object serverResponse)
        {
            var result = new GetUploadRequestsSoapResult();

            // Any other response, null included, is handed together with the result to the
            // inherited GetWrongSoapResult, and its return value replaces the result.
            if (serverResponse != null && serverResponse is EsShare2.GetUploadRequestsResult)
            {
                result.Result = ((EsShare2.GetUploadRequestsResult)serverResponse).Result.ToList()
                    .ConvertAll(ur => new UploadRequestExtended(ur));
            }
            else
                result = GetWrongSoapResult(result, serverResponse);

            return result;
        }
    }
}
