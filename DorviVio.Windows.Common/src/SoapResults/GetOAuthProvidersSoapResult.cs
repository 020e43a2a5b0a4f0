/*
 * Extends SoapResult with an array of ESOAuthProviderInfo, hiding the base Result.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetOAuthProvidersSoapResult: SoapResult
    {
        public ESOAuthProviderInfo[] Result { get; set; }
    }
}
