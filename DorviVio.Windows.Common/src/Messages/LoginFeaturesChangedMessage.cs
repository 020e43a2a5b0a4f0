/*
 * Message wrapping a LoginFeaturesModel reference that is fixed at construction, with no null
 * check on it.
 */
using DorviVio.Windows.Common.Model;

namespace DorviVio.Windows.Common.Messages
{
    public class LoginFeaturesChangedMessage
    {
        public LoginFeaturesModel LoginFeatures { get; private set; }

        public LoginFeaturesChangedMessage(LoginFeaturesModel loginFeatures)
        {
            LoginFeatures = loginFeatures;
        }
    }
}
