using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.ApiClient.Model.Drive;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Desktop.ApiClient.OpenApi.Exception;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DorviVio.Desktop.ApiClient.OpenApi.Tests
{
    /// <summary>
    /// The REST client as the program builds it from OpenApiModule, talking to a local server.
    /// </summary>
    public class ApiClientTests : IDisposable
    {
        private const string DriveId = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private const string Profile = "{\"fullName\":\"Jane Roe\",\"accountName\":\"jroe\",\"status\":0}";

        private readonly TestServer _server = new TestServer();
        private readonly IContainer _container;
        private readonly List<AuthApiStateChangedMessage> _states = new List<AuthApiStateChangedMessage>();

        public ApiClientTests()
        {
            var messenger = new Messenger();
            messenger.Register<AuthApiStateChangedMessage>(this, m => _states.Add(m));

            var builder = new ContainerBuilder();
            builder.RegisterModule<OpenApiModule>();
            builder.RegisterInstance(messenger).As<IMessenger>();
            builder.RegisterGeneric(typeof(NullLogger<>)).As(typeof(ILogger<>));
            builder.RegisterInstance(new CredentialsStore(_server.BaseUrl)).As<ICredentialsStore>();
            builder.RegisterInstance(new Device()).As<IDeviceInfoProvider>().As<IApplicationInfoProvider>().As<INetworkStatusProvider>();
            builder.RegisterInstance(new Crypto()).As<ICryptoProvider>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
            _server.Dispose();
        }

        private TestServer.Request Sent(string method, string path)
        {
            lock (_server.Requests)
                return _server.Requests.Last(r => r.Method == method && r.Path == "/v13/esws/" + path);
        }

        [Fact]
        public async Task SignInStoresTokensAndAnnouncesTheProfile()
        {
            _server.On("GET", "user/login/secure", 200, "{\"token\":\"session-1\",\"key\":\"server-key\"}")
                   .On("POST", "user/login/secure", 200, "{\"accessToken\":\"access-1\",\"refreshToken\":\"refresh-1\"}")
                   .On("GET", "user/profile", 200, Profile);
            var status = _container.Resolve<IApiConnectionStatusProvider>();

            await _container.Resolve<IAuthApiClient>().Authenticate();

            var tokens = _container.Resolve<ITokenProvider>();
            Assert.Equal("access-1", tokens.AccessToken);
            Assert.Equal("refresh-1", tokens.RefreshToken);

            var login = Sent("POST", "user/login/secure");
            Assert.Null(login.Authorization);
            Assert.Contains("\"sessionToken\":\"session-1\"", login.Body);
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(login.Body.Split(new[] { "\"credentials\":\"" }, StringSplitOptions.None)[1].Split('"')[0]));
            Assert.Contains("<Username>jroe</Username>", credentials);
            Assert.Contains("keyType=PEM", Sent("GET", "user/login/secure").Query);
            Assert.Equal("Bearer access-1", Sent("GET", "user/profile").Authorization);

            Assert.Equal(new[] { ApiConnectionStatus.LoggingIn, ApiConnectionStatus.LoggedIn }, _states.Select(s => s.Status).ToArray());
            Assert.Equal("Jane Roe", _states.Last().Profile.FullName);
            Assert.True(status.IsLoginSuccess);
            Assert.Equal("jroe", status.Profile.AccountName);
        }

        [Fact]
        public async Task OauthLoginUrlCarriesTheClientKeyUnchanged()
        {
            _server.On("GET", "user/login/secure", 200, "{\"token\":\"session-1\",\"key\":\"server-key\"}");

            var login = await _container.Resolve<IAuthApiClient>().GetOauthLogin("google");

            // As the server reads the query of the page the sign-in window opens.
            var query = new Uri(login.LoginUrl).Query.TrimStart('?').Split('&')
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
            Assert.Equal(new Crypto().EncodePublicKey(null), query["key"]);
            Assert.Equal("session-1", query["sessionToken"]);
            Assert.Equal("google", query["providerId"]);
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshedAndTheRequestRetried()
        {
            var tokens = _container.Resolve<ITokenStore>();
            tokens.AccessToken = "access-old";
            tokens.RefreshToken = "refresh-1";
            _server.On("GET", "drive/" + DriveId + "/items/list/", 401, "")
                   .On("GET", "drive/" + DriveId + "/items/list/", 200, "{\"result\":[{\"name\":\"a.txt\"}]}")
                   .On("POST", "user/login/refresh", 200, "{\"accessToken\":\"access-2\",\"refreshToken\":\"refresh-2\"}")
                   .On("GET", "user/profile", 200, Profile);

            var files = await _container.Resolve<IDriveApiClient>().GetFiles(DriveId, "");

            Assert.Equal("a.txt", files.Single().Name);
            Assert.Equal("Bearer refresh-1", Sent("POST", "user/login/refresh").Authorization);
            Assert.Equal("Bearer access-2", Sent("GET", "drive/" + DriveId + "/items/list/").Authorization);
            Assert.Equal("refresh-2", tokens.RefreshToken);
            Assert.DoesNotContain(_server.Requests, r => r.Path.EndsWith("user/login/secure"));
        }

        [Fact]
        public async Task RejectedRefreshFallsBackToAFullSignIn()
        {
            _container.Resolve<ITokenStore>().RefreshToken = "refresh-stale";
            _server.On("POST", "user/login/refresh", 400, "{\"resultCode\":-1,\"errorMessage\":\"Invalid token.\"}")
                   .On("GET", "user/login/secure", 200, "{\"token\":\"session-1\",\"key\":\"server-key\"}")
                   .On("POST", "user/login/secure", 200, "{\"accessToken\":\"access-1\",\"refreshToken\":\"refresh-1\"}")
                   .On("GET", "user/profile", 200, Profile);

            await _container.Resolve<IAuthApiClient>().Authenticate();

            Assert.Equal("refresh-1", _container.Resolve<ITokenProvider>().RefreshToken);
            Assert.Equal(ApiConnectionStatus.LoggedIn, _states.Last().Status);
        }

        [Fact]
        public async Task DriveListingSendsTheLiteralPathAndMapsTheItems()
        {
            _container.Resolve<ITokenStore>().AccessToken = "access-1";
            _server.On("GET", "drive/" + DriveId + "/items/list/Docs/Q1 report", 200,
                "{\"result\":[{\"name\":\"plan.docx\",\"url\":\"Docs/Q1 report/plan.docx\",\"size\":2048,\"modified\":\"2024-05-01T10:00:00+02:00\"," +
                "\"fileViewSupportStatus\":2,\"fileRequestFolderStatus\":1,\"favoriteId\":7," +
                "\"checkOut\":{\"isLocked\":true,\"checkedOutBy\":\"jroe\"},\"tags\":[{\"id\":3,\"name\":\"Draft\",\"categoryId\":1}]}]}");

            var item = (await _container.Resolve<IDriveApiClient>().GetFiles(DriveId, "Docs/Q1 report")).Single();

            Assert.Equal("Bearer access-1", Sent("GET", "drive/" + DriveId + "/items/list/Docs/Q1 report").Authorization);
            Assert.Equal("Docs/Q1 report/plan.docx", item.Url);
            Assert.Equal(2048, item.Size);
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.FromHours(2)), item.Modified);
            Assert.Equal(DocumentItemModelPreviewSupport.Supported, item.PreviewSupport);
            Assert.Equal(FileRequestFolderStatus.Purging, item.FileRequestFolderStatus);
            Assert.Equal(7, item.FavoriteId);
            Assert.True(item.Checkout.IsLocked);
            Assert.Equal("jroe", item.Checkout.CheckedOutBy);
            Assert.Equal("Draft", item.Tags.Single().Name);
        }

        [Fact]
        public async Task DriveListingOfAFolderWithAHashInItsNameAsksForThatFolder()
        {
            _container.Resolve<ITokenStore>().AccessToken = "access-1";
            _server.On("GET", "drive/" + DriveId + "/items/list/Docs/Project #2", 200, "{\"result\":[{\"name\":\"plan.docx\"}]}");

            var item = (await _container.Resolve<IDriveApiClient>().GetFiles(DriveId, "Docs/Project #2")).Single();

            Assert.Equal("plan.docx", item.Name);
        }

        [Fact]
        public async Task FileVersionsAreListed()
        {
            _container.Resolve<ITokenStore>().AccessToken = "access-1";
            _server.On("GET", "versions/" + DriveId + "/list/Docs/plan.docx", 200,
                "{\"result\":[{\"version\":\"2\",\"created\":\"2024-05-01T10:00:00+02:00\",\"size\":10,\"owner\":\"jroe\",\"notes\":\"fix\",\"isCurrent\":true}," +
                "{\"version\":\"1\",\"created\":\"2024-04-01T09:00:00+02:00\",\"size\":8,\"owner\":\"jroe\"}]}");

            var versions = (await _container.Resolve<IFileVersionsApiClient>().GetVersions(DriveId, "Docs/plan.docx")).ToList();

            Assert.Equal(new[] { "2", "1" }, versions.Select(v => v.Version).ToArray());
            Assert.True(versions[0].IsCurrent);
            Assert.Equal("fix", versions[0].Notes);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), versions[0].Created);
        }

        [Fact]
        public async Task ErrorAnswerBecomesAnApiExceptionAndALoginStatus()
        {
            _server.On("GET", "user/login/secure", 200, "{\"token\":\"session-1\",\"key\":\"server-key\"}")
                   .On("POST", "user/login/secure", 400, "{\"resultCode\":-104,\"errorMessage\":\"Wrong password\"}");

            var error = await Assert.ThrowsAsync<OpenApiException<ESResult>>(() => _container.Resolve<IAuthApiClient>().Authenticate());

            Assert.Equal(-104, error.ResultCode);
            Assert.Equal("Wrong password", error.Message);
            Assert.Equal(ApiConnectionStatus.LoggedOut, _states.Last().Status);
            Assert.Equal(LoginStatus.InvalidPassword, _states.Last().LoginStatus);
            Assert.Null(_container.Resolve<ITokenProvider>().AccessToken);
        }

        private class CredentialsStore : ICredentialsStore
        {
            public CredentialsStore(string url) => Url = url;
            public string Url { get; }
            public NetworkCredential Credentials => new NetworkCredential("jroe", "secret");
            public bool IsSso => false;
            public TlsProtocolMode TlsProtocolMode => TlsProtocolMode.Auto;
        }

        private class Device : IDeviceInfoProvider, IApplicationInfoProvider, INetworkStatusProvider
        {
            public string DeviceId => "device-1";
            public string DeviceType => "Windows";
            public string DeviceName => "PC";
            public string DeviceSystem => "Windows 10";
            public string AppName => "Desktop";
            public string AppVersion => "1.0";
            public string ConfigPath => null;
            public string LogPath => null;
            public string ProfilePath => null;
            public bool IsHide => false;
            public string InstanceName => null;
            public string UrlToOpen => null;
            public bool IsAvailable => true;
            public Task<TlsProtocolMode> SetTlsProtocolConnection(TlsProtocolMode tlsProtocol, string url) => Task.FromResult(tlsProtocol);
        }

        /// <summary>Leaves data readable, so the test server can see what the client sent.</summary>
        private class Crypto : ICryptoProvider
        {
            public RSAKeyFormat KeyFormat => RSAKeyFormat.PEM;
            public Tuple<string, string> CreateKeyPair() => Tuple.Create("client-private", "client-public");
            public byte[] Encrypt(string key, string data, RSAKeyFormat keyFormat = RSAKeyFormat.CSP) => Encoding.UTF8.GetBytes(data);
            /// <summary>A PEM public key, as the program's provider encodes one.</summary>
            public string EncodePublicKey(string cspPublicKey) => "-----BEGIN PUBLIC KEY-----\nMFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBAL+7/zS1x9OZ2qLi0Bp4lKqv3tH1sF0D\ncQ4cV1xmA9uYkE8eQ+M/iN2wqK5pRzC3n0bYvJ7hT6dU2gXWfLoPaMsCAwEAAQ==\n-----END PUBLIC KEY-----";
            public string Decrypt(string key, byte[] data) => throw new NotSupportedException();
            public string Encrypt(string plainData) => throw new NotSupportedException();
            public string Decrypt(string encryptedData) => throw new NotSupportedException();
            public Stream GetCryptoStream(Stream plainStream, CryptoStreamMode mode) => throw new NotSupportedException();
        }
    }
}
