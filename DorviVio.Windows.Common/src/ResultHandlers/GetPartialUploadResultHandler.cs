/*
 * Wraps a partial-upload list reply in a GetPartialUploadSoapResult whose Result is a list copy of
 * the server array. Any other response, or null, yields null, and no error fields are filled in.
 */
using System.Linq;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetPartialUploadResultHandler : Soap.SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = null;
            if (serverResponse != null && serverResponse is EsStorage.GetPartialUploadListResult)
            {
                result = new GetPartialUploadSoapResult() { Result = ((EsStorage.GetPartialUploadListResult)serverResponse).Result.ToList() };
            }            
            return result;
        }
    }
}
