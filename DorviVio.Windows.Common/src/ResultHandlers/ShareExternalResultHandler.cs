/*
 * Maps the reply of an external share to a ShareExternalSoapResult with its links. Two typed
 * replies are handled the same way: ShareItemsResult is checked first and is the only one that
 * supplies ESSingleLinks. A string reply starting with "0;" is split into links, and anything else
 * falls back to a plain SoapResult from ParseDorviVioSoapResult.
 */
using System.Linq;

using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ShareExternalResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = new SoapResult();

            ShareExternalResult shareResult = serverResponse as ShareExternalResult;
            ShareItemsResult shareItemsResult = serverResponse as ShareItemsResult;
            if (shareItemsResult != null)
            {
                ShareExternalSoapResult soapResult = new ShareExternalSoapResult
                {
                    ErrorCode = shareItemsResult.ResultCode,
                    ErrorMessage = shareItemsResult.ErrorMessage,
                    ErrorDetails = shareItemsResult.ErrorDetails
                };
                if (shareItemsResult.ResultCode == 0)
                {
                    // Links ["u1", "u2"] give Result "0;u1;u2", and null Links give "0;".
                    soapResult.Result = "0;" + (shareItemsResult.Links != null ? string.Join(";", shareItemsResult.Links) : "");
                    soapResult.Links = shareItemsResult.Links?.ToList();
                    soapResult.SingleLinks = shareItemsResult.SingleLinks?.ToList();
                    soapResult.ESSingleLinks = shareItemsResult.ESSingleLinks?.ToList();
                }
                else
                {
                    // When Errors are present they replace the message and details in Result. Code
                    // 5 with Errors ["x", "y"] gives "5;x;y"; with no Errors, message "m" and no
                    // details it gives "5;m;".
                    soapResult.Result = soapResult.ErrorCode + ";" + ((shareItemsResult.Errors != null && shareItemsResult.Errors.Length > 0) ? string.Join(";", shareItemsResult.Errors) : (soapResult.ErrorMessage + ";" + soapResult.ErrorDetails));
                    // All link lists are null on failure, so callers must check the code before
                    // reading them.
                    soapResult.Links = null;
                    soapResult.SingleLinks = null;
                    soapResult.ESSingleLinks = null;
                }
                result = soapResult;
            }
            else if (shareResult != null)
            {
                ShareExternalSoapResult soapResult = new ShareExternalSoapResult
                {
                    ErrorCode = shareResult.ResultCode,
                    ErrorMessage = shareResult.ErrorMessage,
                    ErrorDetails = shareResult.ErrorDetails
                };
                if (shareResult.ResultCode == 0)
                {
                    soapResult.Result = "0;" + (shareResult.Links != null ? string.Join(";", shareResult.Links) : "");
                    soapResult.Links = shareResult.Links?.ToList();
                    soapResult.SingleLinks = shareResult.SingleLinks?.ToList();
                    // This reply type supplies no ESSingleLinks, so that field stays null even on
                    // success.
                    soapResult.ESSingleLinks = null;
                }
                else
                {
                    // Builds the same failure string as the other typed reply does.
                    soapResult.Result = soapResult.ErrorCode + ";" + ((shareResult.Errors != null && shareResult.Errors.Length > 0) ? string.Join(";", shareResult.Errors) : (soapResult.ErrorMessage + ";" + soapResult.ErrorDetails));
                    soapResult.Links = null;
                    soapResult.SingleLinks = null;
                    soapResult.ESSingleLinks = null;
                }
                result = soapResult;
            }
            else
            {
                string stringResult = serverResponse as string;
                if (stringResult != null && stringResult.StartsWith("0;"))
                {
                    ShareExternalSoapResult soapResult = new ShareExternalSoapResult
                    {
                        ErrorCode = 0
                    };
                    soapResult.Result = stringResult;
                    // The links are every field after the status: "0;a;b" gives ["a", "b"], while
                    // "0;" alone gives one empty string.
                    soapResult.Links = stringResult.Split(';').Skip(1).ToList();
                    // A string reply carries no single links of either kind, so both lists are
                    // null.
                    soapResult.SingleLinks = null;
                    soapResult.ESSingleLinks = null;
                    result = soapResult;
                }
                else
                {
                    // Here the caller receives a plain SoapResult rather than a
                    // ShareExternalSoapResult, so any cast to the derived type has to be checked.
                    result = new SoapResult();
                    DorviVioSoapHandler.ParseDorviVioSoapResult(stringResult, result);
                }
            }
            return result;
        }
    }
}
