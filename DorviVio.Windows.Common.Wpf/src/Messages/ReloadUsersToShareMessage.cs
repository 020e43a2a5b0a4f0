using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Asks listeners to reload the share-user list through the given SOAP handler, optionally
    /// limited to external or internal users.
    /// </summary>
    public class ReloadUsersToShareMessage
    {
        public ShareSoapHandler SoapHandler { get; private set; }
        public bool IsOnlyExternalUsers { get; set; }
        public bool IsOnlyInternalUsers { get; set; }

        public ReloadUsersToShareMessage(ShareSoapHandler soapHandler)
        {
            SoapHandler = soapHandler;
        }
    }
}
