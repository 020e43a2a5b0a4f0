/*
 * Extends SoapResult with a Policy Result that hides the base object Result.
 */
using DorviVio.Windows.Common.Provision;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetDefaultSettingsSoapResult: SoapResult
    {
        public Policy Result { get; set; }
    }
}
