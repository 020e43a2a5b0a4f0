/*
 * Wraps the Result of a tag-documents reply in a new SoapResult. For any other response, null
 * included, the handler returns null, and no error fields are copied.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class TagDocumentsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = null;
            if (serverResponse is EsStorage.TagDocumentsResult)
                result = new SoapResult { Result = ((EsStorage.TagDocumentsResult)serverResponse).Result };
            return result;
        }
    }
}
