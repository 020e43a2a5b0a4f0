/*
 * Adds a string token. Its UploadRequestLoginStatus Result hides the base Result and starts as
 * Unknown.
 */
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    public class UploadRequestLoginSoapResult: SoapResult
    {
        public UploadRequestLoginSoapResult()
        {
            Result = UploadRequestLoginStatus.Unknown;
        }

        public string Token { get; set; }

        public new UploadRequestLoginStatus Result { get; set; }
    }
}
