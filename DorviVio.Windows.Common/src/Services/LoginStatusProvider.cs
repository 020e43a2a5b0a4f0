/*
 * Keeps the desktop client's current login state by listening on the messenger. Authentication and
 * share-login messages set LoginStatus, a login-features message sets the server version and
 * feature set, and a loaded policy supplies the web-edit flag. The feature set is rebuilt and
 * broadcast as LoginFeaturesChangedMessage when these arrive. Any component can ask for the
 * current set through a request message that carries a callback. The most recently constructed
 * instance is published through a static property.
 */
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Soap;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Common.Services
{
    public class LoginStatusProvider : ILoginStatusProvider
    {
        /// <summary>
        /// Used both to register the five handlers and to broadcast feature changes.
        /// </summary>
        private IMessenger _messenger;

        // Web-edit flag from the last loaded policy, kept until the server version is known.
        private bool? _policyWebEdit;

        public LoginStatusProvider(IMessenger messenger)
        {
            _messenger = messenger;
            IsSso = false;
            // These defaults hold until messages arrive: status Unknown, version 0.0 (so IsV13 is
            // false) and all twelve features off.
            LoginStatus = ShareLoginStatus.Unknown;
            WsVersion = new Version(0, 0);
            LoginFeatures = new LoginFeaturesModel(false, false, false, false, false, false, false, false, false, false, false, false);
            messenger.Register<AuthApiStateChangedMessage>(this, AuthApiStateChangedMessageHandler);
            messenger.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
            messenger.Register<LoginFeaturesMessage>(this, LoginFeaturesMessageHandler);
            messenger.Register<GetLoginFeaturesMessage>(this, GetLoginFeaturesMessageHandler);
            messenger.Register<PolicyLoadedMessage>(this, PolicyLoadedMessageHandler);

            // Unlike CommonService, each new instance replaces the published one.
            Instance = this;
        }

        public bool IsSso { get; private set; }

        public LoginFeaturesModel LoginFeatures { get; private set; }

        public ShareLoginStatus LoginStatus { get; private set; }

        public Version WsVersion { get; private set; }

        public static LoginStatusProvider Instance { get; private set; }

        /// <summary>
        /// True for any server major version of 13 or above: 12.9 gives false and 13.0 gives true.
        /// The 0.0 default keeps it false until a LoginFeaturesMessage arrives.
        /// </summary>
        public bool IsV13 => WsVersion.Major > 12;

        private void GetLoginFeaturesMessageHandler(GetLoginFeaturesMessage message)
        {
            // The reply goes only to the requester's callback, not to all listeners. A request
            // without a callback gets nothing.
            message.LoginFeaturesChangedMessageHandler?.Invoke(new LoginFeaturesChangedMessage(LoginFeatures));
        }

        private void PolicyLoadedMessageHandler(PolicyLoadedMessage message)
        {
            // The flag is cached even for older servers, or before the version is known, so that a
            // later LoginFeaturesMessage can use it.
            _policyWebEdit = message.Policy.Settings.IsWebEditEnabled;
            if (IsV13)
            {
                // Only the twelfth argument, web edit, changes. The other eleven are carried over
                // in the order the constructor expects.
                LoginFeatures = new LoginFeaturesModel(
                    LoginFeatures.IsSupportUniversalSearch,
                    LoginFeatures.IsSupportFavourites,
                    LoginFeatures.IsSupportTrackChanges,
                    LoginFeatures.IsSupportWorkflows,
                    LoginFeatures.IsSupportFRonCommonDrives,
                    LoginFeatures.IsSupportMergeFolders,
                    LoginFeatures.IsSupportCopyFromShared,
                    LoginFeatures.IsSupportEditShareNumberOfDownloads,
                    LoginFeatures.IsSupportBackups,
                    LoginFeatures.IsSupportCheckedOutQuickAccess,
                    LoginFeatures.IsSupportFolderSize,
                    message.Policy.Settings.IsWebEditEnabled
                    );
                // Older servers get no broadcast here, since their feature set comes whole from
                // the server.
                _messenger.Send(new LoginFeaturesChangedMessage(LoginFeatures));
            }
        }

        private void LoginFeaturesMessageHandler(LoginFeaturesMessage message)
        {
            // The version must be stored before IsV13 is read, because IsV13 is derived from it.
            WsVersion = message.WsVersion;
            if (IsV13)
            {
                // For example, a policy with web edit on arrives while the version is still 0.0,
                // so it is only cached. A features message for version 13.2 then takes true from
                // the cache instead of the server's flag. With no policy yet, the previous
                // web-edit value is kept, which is false at start.
                bool isSupportWebEdit = _policyWebEdit ?? LoginFeatures.IsSupportWebEdit;
                // The server's eleven other flags are taken as sent; web edit alone comes from the
                // policy.
                LoginFeatures = new LoginFeaturesModel(
                    message.LoginFeatures.IsSupportUniversalSearch,
                    message.LoginFeatures.IsSupportFavourites,
                    message.LoginFeatures.IsSupportTrackChanges,
                    message.LoginFeatures.IsSupportWorkflows,
                    message.LoginFeatures.IsSupportFRonCommonDrives,
                    message.LoginFeatures.IsSupportMergeFolders,
                    message.LoginFeatures.IsSupportCopyFromShared,
                    message.LoginFeatures.IsSupportEditShareNumberOfDownloads,
                    message.LoginFeatures.IsSupportBackups,
                    message.LoginFeatures.IsSupportCheckedOutQuickAccess,
                    message.LoginFeatures.IsSupportFolderSize,
                    isSupportWebEdit);
            }
            else
            {
                // Servers below 13 supply web edit as part of their own feature set.
                LoginFeatures = message.LoginFeatures;
            }

            // The set is broadcast on every features message, even when nothing changed.
            _messenger.Send(new LoginFeaturesChangedMessage(LoginFeatures));
        }

        private void ShareLoginResultMessageHandler(ShareLoginResultMessage message)
        {
            // Both this handler and the authentication handler write LoginStatus, so the last
            // message of either kind wins.
            LoginStatus = message.LoginStatus;
        }

        private void AuthApiStateChangedMessageHandler(AuthApiStateChangedMessage message)
        {
            ShareLoginStatus value;

            // Each API status maps to the ShareLoginStatus of the same name, except Licensed,
            // which maps to ACC_LICENSED.
            switch (message.LoginStatus)
            {
                case Desktop.ApiClient.Model.Auth.LoginStatus.Success:
                    {
                        value = ShareLoginStatus.Success;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.AdUnGoverned:
                    {
                        value = ShareLoginStatus.AdUnGoverned;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.Denied:
                    {
                        value = ShareLoginStatus.Denied;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.DrivesUnasigned:
                    {
                        value = ShareLoginStatus.DrivesUnasigned;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.AccdisabledInfinitely:
                    {
                        value = ShareLoginStatus.AccdisabledInfinitely;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.UserNotFound:
                    {
                        value = ShareLoginStatus.UserNotFound;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.Accdisabled:
                    {
                        value = ShareLoginStatus.Accdisabled;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.Licensed:
                    {
                        value = ShareLoginStatus.ACC_LICENSED;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.ExhaustedAttempts:
                    {
                        value = ShareLoginStatus.ExhaustedAttempts;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.InvalidEmailFormat:
                    {
                        value = ShareLoginStatus.InvalidEmailFormat;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.MaxNumberConnections:
                    {
                        value = ShareLoginStatus.MaxNumberConnections;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.TermDocusign:
                    {
                        value = ShareLoginStatus.TermDocusign;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.OtpRequired:
                    {
                        value = ShareLoginStatus.OtpRequired;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.PasswordExpired:
                    {
                        value = ShareLoginStatus.PasswordExpired;
                        break;
                    }
                case Desktop.ApiClient.Model.Auth.LoginStatus.AccountLocked:
                    {
                        value = ShareLoginStatus.AccountLocked;
                        break;
                    }
                // Any value of the API enum not handled above becomes UnKnownError.
                default:
                    {
                        value = ShareLoginStatus.UnKnownError;
                        break;
                    }
            }

            LoginStatus = value;
        }
    }
}
