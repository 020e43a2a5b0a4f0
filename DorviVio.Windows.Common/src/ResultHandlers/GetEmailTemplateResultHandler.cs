/*
 * Returns the Message of an EmailNotify reply as a string result. Any other reply, including null
 * because IsInstanceOfType is false for it, gives a null Result with no error fields set.
 */
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetEmailTemplateResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            StringSoapResult result = new StringSoapResult();

            if (typeof(EmailNotify).IsInstanceOfType(serverResponse))
            {
                EmailNotify hidByProfile = serverResponse as EmailNotify;
                result.Result = hidByProfile.Message;
            }
            else
            {
                result.Result = null;
            }            

            return result;
        }
    }
}
