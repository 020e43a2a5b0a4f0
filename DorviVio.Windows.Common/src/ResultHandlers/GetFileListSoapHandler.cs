/*
 * Converts a file-list reply into a GetFileListSoapResult of FilePropertyExtended items in server
 * order. A bare EsShare.FileProperty array carries no error fields, while an
 * EsShare2.GetSharedListResult also passes on its code, message and details, and keeps Result null
 * when its list is null. A null reply, or one of any other type, makes the handler return null
 * rather than an empty result, so callers must check for null.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using System.Web.Services.Protocols;
using DorviVio.Windows.Common.Exceptions;
using System.Linq;
using DorviVio.Windows.Common.Data;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetFileListSoapHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = null;
            if (serverResponse != null)
            {
                if (serverResponse is EsShare.FileProperty[])
                    result = new GetFileListSoapResult() { Result = ((EsShare.FileProperty[])serverResponse).ToList().ConvertAll((EsShare.FileProperty fp) =>
                        { return new FilePropertyExtended(fp); }) };
                else if (serverResponse is EsShare2.GetSharedListResult)
                {
                    // Error fields are copied even when a list is present, so callers should check
                    // ErrorCode before relying on Result.
                    EsShare2.GetSharedListResult gslResult = (EsShare2.GetSharedListResult)serverResponse;
                    result = new GetFileListSoapResult()
                    {
                        ErrorCode = gslResult.ResultCode,
                        ErrorMessage = gslResult.ErrorMessage,
                        ErrorDetails = gslResult.ErrorDetails,
                        Result = (gslResult.Result != null ? gslResult.Result.ToList().ConvertAll((EsShare2.FileProperty fp) =>
                        { return new FilePropertyExtended(fp); }) : null)
                    };
                }
                    
            }
            // Null unless one of the two recognized reply types matched above.
            return result;
        }
    }
}
