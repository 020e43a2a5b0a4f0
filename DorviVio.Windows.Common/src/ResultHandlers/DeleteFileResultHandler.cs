/*
 * Wraps the delete handler so that errors meaning the target is already gone count as success. The
 * base result is checked for code -6 with a not-found message, or code -100 with a storage-server
 * not-found detail. On a match the error fields are cleared.
 */
using System;

using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the storage-DeleteFile methods.
    /// </summary>
	public class DeleteFileResultHandler : DeleteResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            SoapResult result = base.HandleResult(serverResponse);
            if (result != null)
            {
                bool isDeleted = false;
                // Messages are compared ignoring case under the current culture. The second test
                // only needs the prefix, so any text after "Version file not found" is accepted.
                if (result.ErrorCode == -6 && !string.IsNullOrEmpty(result.ErrorMessage))
                {
                    if (result.ErrorMessage.Equals("File not found", StringComparison.CurrentCultureIgnoreCase)
                        || result.ErrorMessage.StartsWith("Version file not found", StringComparison.CurrentCultureIgnoreCase)
                        || result.ErrorMessage.Equals("Directory not exists", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isDeleted = true;
                    }
                }
                else if (result.ErrorCode == -100 && !string.IsNullOrEmpty(result.ErrorDetails))
                {
                    // error of S3 server
                    if (result.ErrorDetails.StartsWith("The system cannot find the file specified", StringComparison.CurrentCultureIgnoreCase)
                        || result.ErrorDetails.StartsWith("The remote server returned an error: (404) Not Found", StringComparison.CurrentCultureIgnoreCase)
                        || result.ErrorDetails.Contains("REQUEST URI TOO LONG")
                        || result.ErrorDetails.StartsWith("The specified bucket does not exist", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Unlike the other three detail checks, "REQUEST URI TOO LONG" is matched
                        // anywhere in the details and with exact case.
                        isDeleted = true;
                    }
                }                
                
                // Only the error fields are cleared; Result keeps whatever the base handler set.
                if (isDeleted)
                {
                    result.ErrorCode = 0;
                    result.ErrorMessage = null;
                    result.ErrorDetails = null;
                }
            }
            return result;
        }
    }
}
