/*
 * Passes a documents-policy reply through whole as the Result of a new SoapResult. Any other
 * response, null included, makes the handler return null, with no error fields.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetDocumentsPolicyResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = null;
            if (serverResponse is EsStorage.GetDocumentsPolicyResult)
                result = new SoapResult { Result = (EsStorage.GetDocumentsPolicyResult)serverResponse };
            return result;
        }
    }
}
