/*
 * Maps a recipient-validation reply to a ValidateRecipientsSoapResult. On code 0 the recipient
 * array becomes a list and the message is kept as well. A failed reply copies its code, message
 * and details, and any other reply is error -10000 with the reply's text.
 */
using System.Linq;

using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the share2-ValidateRecipients method.
    /// </summary>
    public class ValidateRecipientsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            ValidateRecipientsSoapResult validateRecipientsSoapResult = new ValidateRecipientsSoapResult();

            ValidateRecipientsResult result = serverResponse as ValidateRecipientsResult;
            if (result != null)
            {
                if (result.ResultCode == 0)
                {
                    // A null array gives a null Result even with code 0, and ErrorDetails is not
                    // copied on this path.
                    validateRecipientsSoapResult.Result = result.Result?.ToList();
                    validateRecipientsSoapResult.ErrorMessage = result.ErrorMessage;
                }
                else
                {
                    validateRecipientsSoapResult.ErrorCode = result.ResultCode;
                    validateRecipientsSoapResult.ErrorMessage = result.ErrorMessage;
                    validateRecipientsSoapResult.ErrorDetails = result.ErrorDetails;
                }
            }
            else
            {
                validateRecipientsSoapResult.ErrorCode = -10000;
                // A null reply gives an empty message through the ?? fallback.
                validateRecipientsSoapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return validateRecipientsSoapResult;
        }
    }
}
