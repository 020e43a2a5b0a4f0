/*
 * Parses a semicolon-separated string, either "code;message;details" or "0;payload", into a
 * StringSoapResult.
 */
using System.Linq;

using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
	/// <summary>
	/// The result handler of the storage methods. Methods those return string
	/// </summary>
	public class StorageMethodResultHandler : SoapResultHandler
	{
        public override SoapResult HandleResult(object serverResponse)
        {
            // The reply must be a non-null string; otherwise the cast or the split throws.
            string result = (string)serverResponse;
            string[] resultParts = result.Split(';');
            if (!int.TryParse(resultParts[0], out var code))
            {
                code = -10000;
            }

            StringSoapResult returnResult = new StringSoapResult {ErrorCode = code};
            if (code == 0)
            {
                // Everything after the code is kept, semicolons included, so "0;a;b" gives "a;b".
                returnResult.Result = string.Join(";", resultParts.Skip(1));
            }
            else
            {
                // "5;Bad;More" gives message "Bad" and details "More". "5" alone, or a code that
                // does not parse, gives the fixed disconnect message, and details stay empty
                // unless a third field exists.
                returnResult.ErrorMessage = ((code == -10000) || resultParts.Length < 2)
                    ? "Internet disconnect, try again later."
                    : resultParts[1];
                returnResult.ErrorDetails = (resultParts.Length > 2) ? resultParts[2] : "";
            }
            return returnResult;
        }
    }
}
