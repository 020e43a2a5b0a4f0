/*
 * ShareAccountStatus holds a login status, an expiry switch with its day count, and an error
 * message. GetAccountStatusSoapResult carries one as its Result.
 */
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    public class ShareAccountStatus
    {
        public ShareLoginStatus LoginStatus { get; set; }
        public bool IsExpireEnabled { get; set; }
        public int ExpireDays { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GetAccountStatusSoapResult : SoapResult
    {
        public ShareAccountStatus Result { get; set; }
    }
}
