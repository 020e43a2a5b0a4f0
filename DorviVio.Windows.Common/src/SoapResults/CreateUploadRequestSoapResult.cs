/*
 * Extends SoapResult with a folder URL and a list of error strings.
 */
using System.Collections.Generic;

namespace DorviVio.Windows.Common.SoapResults
{
    public class CreateUploadRequestSoapResult : SoapResult
    {
        public string FolderUrl { get; set; }
        public List<string> Errors { get; set; }
    }
}
