/*
 * Signs a user in against the API and reports progress as state-change messages on the messenger.
 * Authenticate first tries to renew the stored tokens with RefreshToken. If it cannot, it opens a
 * secure session with CreateSession and sends encrypted credentials through Login. Either way it
 * writes the returned access and refresh tokens into the token store before GetUserProfile runs.
 * GetOauthLogin builds the absolute URLs and client key needed for a provider-based login from a
 * fresh session token. Every network call goes through the shared ApiClient, and replies are
 * mapped to the app's models by extension methods.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.ApiClient.OpenApi.Exception;
using DorviVio.Desktop.ApiClient.OpenApi.Extension;
using DorviVio.Desktop.ApiClient.OpenApi.Model;
using DorviVio.Desktop.Core.Helper;
using DorviVio.Desktop.Core.Interface;
using GalaSoft.MvvmLight.Messaging;
using Credentials = DorviVio.Desktop.ApiClient.OpenApi.Model.Credentials;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client;

public class AuthApiClient : IAuthApiClient
{
    private readonly IMessenger _messenger;
    private readonly ApiClient _apiClient;
    private readonly IDeviceInfoProvider _deviceInfoProvider;
    private readonly ICryptoProvider _cryptoProvider;
    private readonly IApplicationInfoProvider _applicationInfoProvider;
    private readonly ICredentialsStore _credentialsStore;
    /// <summary>
    /// Read and written by Authenticate: it checks the refresh token to choose a path and stores
    /// both tokens from each successful reply.
    /// </summary>
    private readonly ITokenStore _tokenStore;

    public AuthApiClient(ApiClient client,
        IDeviceInfoProvider deviceInfoProvider,
        ICryptoProvider cryptoProvider,
        IApplicationInfoProvider applicationInfoProvider,
        ICredentialsStore credentialsStore,
        ITokenStore tokenStore,
        IMessenger messenger)
    {
        _apiClient = client;
        _deviceInfoProvider = deviceInfoProvider;
        _cryptoProvider = cryptoProvider;
        _applicationInfoProvider = applicationInfoProvider;
        _credentialsStore = credentialsStore;
        _tokenStore = tokenStore;
        _messenger = messenger;
    }

    /// <summary>
    /// Signs in by refreshing the stored tokens when a refresh token exists, otherwise by a fresh
    /// secure login, then loads the profile. Sends LoggingIn first, then exactly one of LoggedIn
    /// or LoggedOut. Any failure is rethrown to the caller after LoggedOut is sent.
    /// </summary>
    public async Task Authenticate(bool forceLogout = false)
    {
        // LoggingIn carries no profile and is sent before any network call.
        _messenger.Send(new AuthApiStateChangedMessage(null, ApiConnectionStatus.LoggingIn, LoginStatus.Unknown));
        var success = false;
        ProfileModel profile = null;
        try
        {
            var refreshed = false;
            // The refresh path is tried only when a non-empty refresh token is stored; otherwise
            // refreshed stays false and the full login runs.
            if (!string.IsNullOrEmpty(_tokenStore.RefreshToken))
            {
                try
                {
                    var r1 = await RefreshToken();
                    _tokenStore.AccessToken = r1.AccessToken;
                    _tokenStore.RefreshToken = r1.RefreshToken;
                    refreshed = true;
                }
                catch (OpenApiException e)
                {
                    // Only a result code of -1 is absorbed here, so the code falls through to a
                    // full login. Any other code leaves Authenticate through the outer catch as
                    // LoggedOut.
                    if (e.ResultCode != -1)
                    {
                        throw;
                    }
                }
            }

            if (!refreshed)
            {
                // The store is reset before the fresh login. Both tokens are then overwritten from
                // the login result.
                _tokenStore.Reset();
                var session = await CreateSession();
                // CreateSession's tuple holds the session token in Item1 and the server key in
                // Item2, which is the order Login expects.
                var r2 = await Login(session.Item1, session.Item2, forceLogout);
                _tokenStore.AccessToken = r2.AccessToken;
                _tokenStore.RefreshToken = r2.RefreshToken;
            }

            profile = await GetUserProfile();
            success = true;
        }
        catch (System.Exception e)
        {
            var loginStatus = LoginStatus.Unknown;
            // Only an OpenApiException<ESResult> with a non-null Result gets a specific status.
            // For example, code -101 becomes InvalidUsernameOrPassword, while any unlisted code or
            // other exception type stays Unknown.
            if (e is OpenApiException<ESResult> esResultException && esResultException.Result != null)
            {
                var esResult = esResultException.Result;
                if (esResult.ResultCode == -101)
                    loginStatus = LoginStatus.InvalidUsernameOrPassword;
                else if (esResult.ResultCode == -100)
                    loginStatus = LoginStatus.InvalidUsername;
                else if (esResult.ResultCode == -104)
                    loginStatus = LoginStatus.InvalidPassword;
                else if (esResult.ResultCode == -102)
                    loginStatus = LoginStatus.UserLocked;
                else if (esResult.ResultCode == -106)
                    loginStatus = LoginStatus.UserAccountDisabled;
                else if (esResult.ResultCode == -113)
                    loginStatus = LoginStatus.UserDeviceLocked;
                else if (esResult.ResultCode == -103)
                    loginStatus = LoginStatus.UserMustChangePassword;
                else if (esResult.ResultCode == -107)
                    loginStatus = LoginStatus.UserAccountPasswordExpired;
                else if (esResult.ResultCode == -115)
                    loginStatus = LoginStatus.UserLoggedInFromAnotherDevice;
            }

            _messenger.Send(new AuthApiStateChangedMessage(null, ApiConnectionStatus.LoggedOut, loginStatus));
            // A bare throw keeps the original exception and stack trace for the caller after
            // LoggedOut is sent.
            throw;
        }
        finally
        {
            // LoggedIn is sent from finally only after the profile has loaded, so a failed
            // profile fetch reports LoggedOut instead.
            if (success)
            {
                _messenger.Send(new AuthApiStateChangedMessage(profile, ApiConnectionStatus.LoggedIn,
                    LoginStatus.Success));
            }
        }
    }

    public async Task<OauthLoginModel> GetOauthLogin(string providerId)
    {
        var session = await CreateSession();
        // Item1 of the pair is returned as ClientKey for the caller to keep. Item2 is encoded and
        // travels in the login URL as the key parameter.
        var keyPair = _cryptoProvider.CreateKeyPair();
        var publicKey = _cryptoProvider.EncodePublicKey(keyPair.Item2);

        // Query values are URL-encoded, so a provider id or key containing '&', '+' or '=' keeps
        // the query string intact.
        var loginUrl = $"user/login/oauth?providerId={Uri.EscapeDataString(providerId)}&key={Uri.EscapeDataString(publicKey)}&deviceID={Uri.EscapeDataString(_deviceInfoProvider.DeviceId)}&sessionToken={Uri.EscapeDataString(session.Item1)}";
        var loginUrlAbsolute = new Uri(new Uri(_apiClient.BaseUrl), loginUrl).AbsoluteUri;

        var successUrl = "user/login/oauth/success";
        var successUrlAbsolute = new Uri(new Uri(_apiClient.BaseUrl), successUrl).AbsoluteUri;

        return new OauthLoginModel
        {
            ProviderId = providerId,
            ClientKey = keyPair.Item1,
            Token = session.Item1,
            LoginUrl = loginUrlAbsolute,
            SuccessUrl = successUrlAbsolute
        };
    }

    public async Task<Tuple<string, string>> CreateSession()
    {
        // The key type requested from the server follows the crypto provider: PEM maps to PEM, and
        // any other format maps to XML.
        var keyFormat = _cryptoProvider.KeyFormat == Core.Model.RSAKeyFormat.PEM
            ? KeyType.PEM
            : KeyType.XML;

        var deviceId = _deviceInfoProvider.DeviceId;
        var deviceType = _deviceInfoProvider.DeviceType;
        var result = await _apiClient.UserLoginSecureGetAsync(keyFormat, deviceId, deviceType);
        // Tuple order is (session token, server key); Authenticate and Login rely on it.
        return new Tuple<string, string>(result.Token, result.Key);
    }

    public async Task<LoginModel> Login(string csToken, string csKey, bool forceLogout = false)
    {
        // Generate ClientKey/PublicKey
        var keyPair = _cryptoProvider.CreateKeyPair();
        var publicKey = _cryptoProvider.EncodePublicKey(keyPair.Item2);

        // Generate & Encrypt Credentials
        var credentials = new Credentials {Username = _credentialsStore.Credentials.UserName, 
            Password = _credentialsStore.Credentials.Password};
        var credsXml = XmlHelper.SerializeToXml(credentials, false);
        // The server key is read in the crypto provider's format, matching what CreateSession requested.
        var credsXmlEnc = _cryptoProvider.Encrypt(csKey, credsXml, _cryptoProvider.KeyFormat);
        // Create Request Body
        var req = new SecureLoginRequest
        {
            DeviceInfo = new DeviceInfo
            {
                DeviceID = _deviceInfoProvider.DeviceId,
                DeviceType = _deviceInfoProvider.DeviceType,
                DeviceSystem = _deviceInfoProvider.DeviceSystem,
                DeviceName = _deviceInfoProvider.DeviceName,
                AppVersion = _applicationInfoProvider.AppVersion
            },
            LoginOptions = new LoginOptions(),
            SessionToken = csToken,
            Key = publicKey,
            Credentials = Convert.ToBase64String(credsXmlEnc),
            LogoutFromAllDevices = forceLogout
        };

        // The request pairs the session token from CreateSession with the new client public key.
        var result = await _apiClient.UserLoginSecurePostAsync(req);

        return result.ToLoginModel();
    }
    
    /// <summary>
    /// Unlike Login, this request carries only device info, options and the session token, with no
    /// Key or Credentials set.
    /// </summary>
    public async Task<LoginModel> LoginOauth(string csToken, string oauthToken, bool forceLogout = false)
    {
        var req = new SecureLoginRequest
        {
            DeviceInfo = new DeviceInfo
            {
                DeviceID = _deviceInfoProvider.DeviceId,
                DeviceType = _deviceInfoProvider.DeviceType,
                DeviceSystem = _deviceInfoProvider.DeviceSystem,
                DeviceName = _deviceInfoProvider.DeviceName,
                AppVersion = _applicationInfoProvider.AppVersion
            },
            LoginOptions = new LoginOptions(),
            SessionToken = csToken,
            LogoutFromAllDevices = forceLogout
        };

        var result = await _apiClient.UserLoginSecurePostAsync(req);

        return result.ToLoginModel();
    }

    public async Task<ProfileModel> GetUserProfile()
    {
        var result = await _apiClient.UserProfileAsync();
        return result.ToProfileModel();
    }

    /// <summary>
    /// No token is passed to the call. The returned pair is not stored here; Authenticate writes it
    /// to the token store.
    /// </summary>
    public async Task<LoginModel> RefreshToken()
    {
        var result = await _apiClient.UserLoginRefreshAsync();
        return result.ToLoginModel();
    }
}
