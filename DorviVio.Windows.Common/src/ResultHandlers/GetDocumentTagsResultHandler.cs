/*
 * Wraps the Result of a document-tags reply in a new SoapResult. Any other response, null
 * included, makes the handler return null, and no error fields are copied.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetDocumentTagsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = null;
            if (serverResponse is EsShare2.GetDocumentTagsResult)
                result = new SoapResult { Result = ((EsShare2.GetDocumentTagsResult)serverResponse).Result };
            return result;
        }
    }
}
