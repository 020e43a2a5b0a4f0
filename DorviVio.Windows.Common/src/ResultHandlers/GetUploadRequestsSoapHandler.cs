/*
 * Wraps each UploadRequest of an array reply in an UploadRequestExtended, keeping the server
 * order. A null reply, or one of any other type, leaves Result unset rather than empty.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Data;
using System.Linq;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetUploadRequestsSoapHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetUploadRequestsSoapResult result = new GetUploadRequestsSoapResult();
            // The is test already fails for null, so the null check only makes the intent
            // explicit.
            if (serverResponse != null && serverResponse is UploadRequest[])
            {
                result.Result = ((UploadRequest[])serverResponse).ToList().ConvertAll((UploadRequest ur) =>
                    { return new UploadRequestExtended(ur); });
            }
            return result;
        }
    }
}
