/*
 * Message pairing a LoginFeaturesModel with a Version; the constructor takes the features first
 * and the version second, the reverse of ApiVersionChangedMessage.
 */
using DorviVio.Windows.Common.Model;
using System;

namespace DorviVio.Windows.Common.Messages
{
    public class LoginFeaturesMessage
    {
        public Version WsVersion { get; private set; }
        public LoginFeaturesModel LoginFeatures { get; private set; }

        public LoginFeaturesMessage(LoginFeaturesModel loginFeatures, Version wsVersion)
        {
            WsVersion = wsVersion;
            LoginFeatures = loginFeatures;
        }
    }
}
