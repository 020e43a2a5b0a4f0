/*
 * Holds the server URL, network credentials, SSO flag and TLS mode for the API client, and keeps
 * them in step with configuration changes. The constructor seeds this state by calling both
 * handlers directly with messages built from the current configuration, then subscribes the same
 * handlers on the messenger. Each handler compares the incoming settings with the current state,
 * overwrites the state, and sends a CredentialsChangedMessage naming what changed unless nothing
 * did.
 */
using Autofac;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Model;
using System;
using GalsaRio.Common;
using GalaSoft.MvvmLight.Messaging;
using System.Net;
using DorviVio.Desktop.Core.Model;

namespace DorviVio.Windows.Explorer.Providers
{
    public class CredentialsProvider : DorviVio.Desktop.ApiClient.Interface.ICredentialsStore
    {
        IMessenger _messenger;

        string _url;
        public string UrlV12 { get; private set; }
        /// <summary>
        /// A non-empty debug URL in _url takes precedence; when _url is null or empty, the
        /// user-settings URL in UrlV12 is returned instead.
        /// </summary>
        public string Url
        {
            get
            {

                if (!string.IsNullOrEmpty(_url))
                    return _url;
                return UrlV12;
            }
            private set
            {
                _url = value;
            }
        }

        public NetworkCredential Credentials { get; private set; }
        public bool IsSso { get; private set; }
        public TlsProtocolMode TlsProtocolMode { get; private set; }

        public CredentialsProvider(Configuration configuration, IMessenger messenger)
        {
            _messenger = messenger;
            // Debug settings are applied first. With nothing stored yet, both seeding calls find
            // no match, so each sends a Url change message from inside the constructor.
            DebugSettingsChangedMessageHandler(new DebugSettingsChangedMessage(configuration.Debug));
            UserSettingsChangedMessageHandler(new UserSettingsChangedMessage(configuration.UserSettings));

            messenger.Register<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
            messenger.Register<UserSettingsChangedMessage>(this, UserSettingsChangedMessageHandler);
        }

        private void UserSettingsChangedMessageHandler(UserSettingsChangedMessage message)
        {
            // Computed before the state is overwritten, so the comparison below sees the old TLS
            // mode; any type other than TLS12 or TLS10 maps to Auto.
            var tlsProtcolMode = message.UserSettings.TLSProtocolForClientApps switch
            {
                Common.Provision.TLSProtocolForClientAppsType.TLS12 => DorviVio.Desktop.Core.Model.TlsProtocolMode.TLS12,
                Common.Provision.TLSProtocolForClientAppsType.TLS10 => DorviVio.Desktop.Core.Model.TlsProtocolMode.TLS10,
                _ => DorviVio.Desktop.Core.Model.TlsProtocolMode.Auto
            };


            // Reports only the first difference, checked in the order URL, user name, password,
            // TLS mode; a new password together with a new TLS mode yields Password. A null
            // current value counts as changed. The URL check uses UrlV12, not the debug override,
            // and IsSso changes are stored without ever being reported.
            var what = UrlV12?.Equals(message.UserSettings.Url) ?? false
                ? Credentials?.UserName?.Equals(message.UserSettings.UserName) ?? false
                    ? Credentials?.Password?.Equals(message.UserSettings.Password) ?? false
                        ? TlsProtocolMode != tlsProtcolMode
                            ? DorviVio.Desktop.ApiClient.Message.CredentialsChangedWhat.TlsProtocol
                            : CredentialsChangedWhat.Nothing
                        : DorviVio.Desktop.ApiClient.Message.CredentialsChangedWhat.Password
                    : DorviVio.Desktop.ApiClient.Message.CredentialsChangedWhat.Username
                : DorviVio.Desktop.ApiClient.Message.CredentialsChangedWhat.Url;

            UrlV12 = message.UserSettings.Url;
            Credentials = new NetworkCredential(message.UserSettings.UserName, message.UserSettings.Password);
            IsSso = message.UserSettings.IsUsingAD;

            TlsProtocolMode = message.UserSettings.TLSProtocolForClientApps switch
            {
                Common.Provision.TLSProtocolForClientAppsType.TLS12 => DorviVio.Desktop.Core.Model.TlsProtocolMode.TLS12,
                Common.Provision.TLSProtocolForClientAppsType.TLS10 => DorviVio.Desktop.Core.Model.TlsProtocolMode.TLS10,
                _ => DorviVio.Desktop.Core.Model.TlsProtocolMode.Auto
            };

            if (what != CredentialsChangedWhat.Nothing)
                _messenger.Send(new CredentialsChangedMessage(what));
        }

        private void DebugSettingsChangedMessageHandler(DebugSettingsChangedMessage message)
        {
            // Compares against the effective Url. If the debug URL is emptied while UrlV12 is "x",
            // the check sees "x" against "" and reports Url, after which Url falls back to UrlV12.
            var what = Url?.Equals(message.Debug.ESWSv13Url) ?? false
                ? CredentialsChangedWhat.Nothing
                : CredentialsChangedWhat.Url;

            Url = message.Debug.ESWSv13Url;

            if (what != CredentialsChangedWhat.Nothing)
                _messenger.Send(new CredentialsChangedMessage(what));
        }
    }
}
