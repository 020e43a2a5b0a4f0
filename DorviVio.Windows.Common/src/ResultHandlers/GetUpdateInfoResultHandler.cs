/*
 * Wraps an update Application reply in a SoapResult. The class has no base class, so HandleResult
 * here is an ordinary method rather than an override.
 */
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetUpdateInfoResultHandler
    {
        public SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResult();

            // Any other reply leaves the SoapResult empty, with no error code set.
            if (serverResponse is Application)
            {
                result.Result = (Application)serverResponse;
            }

            return result;
        }
    }
}
