/*
 * Builds a policy object from a settings reply that must be an XML string. The flag passed to the
 * constructor decides the parser: the current Provision.Policy loader, or the Provision_v0 loader
 * followed by ToPolicy conversion. Any reply that is not a string, or does not begin with the XML
 * declaration, returns a result with Result left unset.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetDefaultSettingsResultHandler : SoapResultHandler
    {
        /// <summary>
        /// Chosen once per handler instance, so one instance always parses with the same policy
        /// format.
        /// </summary>
        private bool _isNewPolicy;

        public GetDefaultSettingsResultHandler(bool isNewPolicy)
        {
            _isNewPolicy = isNewPolicy;
        }

        public override SoapResult HandleResult(object serverResponse)
        {
            GetDefaultSettingsSoapResult result = new GetDefaultSettingsSoapResult();
            if (serverResponse != null && serverResponse is string)
            {
                string policyString = (string) serverResponse;
                // The match is exact and case-sensitive, so leading whitespace or any other prefix
                // skips parsing and leaves Result unset.
                if (policyString.StartsWith("<?xml "))
                {
                    if (_isNewPolicy)
                    {
                        result.Result = Provision.Policy.Load(policyString);
                    }
                    else
                    {
                        result.Result = Provision_v0.Policy_v0.Load(policyString).ToPolicy();
                    }
                }
            }
            return result;
        }
    }
}
