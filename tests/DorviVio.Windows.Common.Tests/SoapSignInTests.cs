using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// Sign-in and storage listing of the v12 service through the program's SoapManager and
    /// handlers, against a SOAP answerer on this machine whose address the settings hold.
    /// </summary>
    [Collection("Shared state")]
    public class SoapSignInTests : IDisposable
    {
        private const string Token = "6f9619ff-8b86-d011-b42d-00cf4fc964ff";
        private const string StorageToken = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly LocalServer _server = new LocalServer();
        private readonly IContainer _container;
        private readonly SoapManager _manager;
        private readonly List<LoginFeaturesMessage> _features = new List<LoginFeaturesMessage>();

        public SoapSignInTests(AppContainer app)
        {
            _container = app.Container;
            _manager = _container.Resolve<SoapManager>();
            Messenger.Default.Register<LoginFeaturesMessage>(this, m => _features.Add(m));

            // The service address comes from the settings file, as the program reads it.
            CommonSettings.Instance.Url = _server.BaseUrl;
            CommonSettings.Save();
            CommonSettings.Reload();

            _server.On("dorviviows.asmx", "GetVersion", $"<GetVersionResponse{Tempuri}><GetVersionResult>7.2.0.0</GetVersionResult></GetVersionResponse>")
                   .On("dorviviows.asmx", "GetDeviceStatus", $"<GetDeviceStatusResponse{Tempuri}><GetDeviceStatusResult>1;A</GetDeviceStatusResult></GetDeviceStatusResponse>");
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            _server.Dispose();
        }

        private static string LoginAnswer(string result) =>
            $"<LoginResponse{Tempuri}><LoginResult>{result}</LoginResult></LoginResponse>";

        /// <summary>
        /// The drives of the configuration, handed over as the program does at start.
        /// </summary>
        private static List<StorageInfo> ConfiguredStorages()
        {
            var config = Configuration.Instance;
            config.Storages.Clear();
            config.Storages.Add(new StorageSettings { Name = "Docs", Url = "https://files.example/docs/", StorageType = StorageType.SP, PolicySettings = new DrivePolicySettings { OTPFormats = new List<OtpFormat>() } });
            return config.Storages.ConvertAll(s => s.ToStorageInfo());
        }

        private void ReInit(string password, List<StorageInfo> storages = null) =>
            _manager.ReInit(CommonSettings.Instance.Url, "jroe", password, false, false, storages, "7.2");

        [Fact]
        public void SignInGoesThroughShareLoginAndDeviceStatus()
        {
            _server.On("share.asmx", "Login", LoginAnswer(
                $"<ResultCode>0</ResultCode><Result>{Token}</Result><UserFullname>Jane Roe</UserFullname><SupportFavorites>true</SupportFavorites>"));
            ReInit("secret-1");

            Assert.True(_manager.Login());

            Assert.True(_manager.IsLoginSuccess);
            Assert.Equal("Jane Roe", _manager.UserFullName);
            Assert.Equal(new Version(7, 2, 0, 0), _manager.WsVersion);
            Assert.True(_features.Last().LoginFeatures.IsSupportFavourites);
            var login = _server.Requests.Single(r => r.Action == "Login");
            Assert.EndsWith("/esws/share.asmx", login.Path);
            Assert.Contains("<Username>jroe</Username>", login.Text);
            Assert.Contains(Token, _server.Requests.Last(r => r.Action == "GetDeviceStatus").Text);
        }

        [Fact]
        public void SignInRefusedForAnotherDeviceKeepsTheServersMessage()
        {
            _server.On("share.asmx", "Login", LoginAnswer(
                "<ResultCode>-115</ResultCode><ErrorMessage>Signed in on another device</ErrorMessage>"));
            ReInit("secret-2");

            var error = Assert.Throws<SoapHandlerException>(() => _manager.Login());

            Assert.Equal(-115, error.ErrorCode);
            Assert.True(_manager.IsUserLoggedInFromAnotherDevice);
            Assert.False(_manager.IsLoginSuccess);
            Assert.Equal("Signed in on another device", _manager.LoginErrorMessage);
            Assert.DoesNotContain(_server.Requests, r => r.Action == "GetDeviceStatus");
        }

        [Fact]
        public void StorageIsListedAfterItsOwnLogin()
        {
            _server.On("share.asmx", "Login", LoginAnswer($"<ResultCode>0</ResultCode><Result>{Token}</Result>"))
                   .On("storage.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>{StorageToken}</Result></LoginResult></LoginResponse>")
                   .On("storage.asmx", "GetFiles", $"<GetFilesResponse{Tempuri}><GetFilesResult><ResultCode>0</ResultCode><Result>" +
                       "<ESFileInfo><fileUrl>https://files.example/docs/plan.docx</fileUrl><fileName>plan.docx</fileName><fileSize>10</fileSize></ESFileInfo>" +
                       "<ESFileInfo><fileUrl>https://files.example/docs/Old</fileUrl><fileName>Old</fileName><isDirectory>true</isDirectory></ESFileInfo>" +
                       "</Result><LastEventId>42</LastEventId></GetFilesResult></GetFilesResponse>");
            ReInit("secret-3", ConfiguredStorages());

            var files = StorageSoapHandler.Instance.GetFiles("Docs", "").Result;

            Assert.Equal(42, files.LastEventId);
            Assert.Equal(new[] { @"Docs\plan.docx", @"Docs\Old" }, files.Files.Select(f => f.RelativePath).ToArray());
            Assert.Equal(new[] { false, true }, files.Files.Select(f => f.IsFolder).ToArray());
            Assert.Contains(StorageToken, _server.Requests.Single(r => r.Action == "GetFiles").Text);
        }

        [Fact]
        public void ListingAFolderOfADriveWhoseAddressHasCapitalsLeavesTheFolderItselfOut()
        {
            _server.On("share.asmx", "Login", LoginAnswer($"<ResultCode>0</ResultCode><Result>{Token}</Result>"))
                   .On("storage.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>{StorageToken}</Result></LoginResult></LoginResponse>")
                   .On("storage.asmx", "GetFiles", $"<GetFilesResponse{Tempuri}><GetFilesResult><ResultCode>0</ResultCode><Result>" +
                       "<ESFileInfo><fileUrl>https://files.example/Docs/Reports</fileUrl><fileName>Reports</fileName><isDirectory>true</isDirectory></ESFileInfo>" +
                       "<ESFileInfo><fileUrl>https://files.example/Docs/Reports/q1.xlsx</fileUrl><fileName>q1.xlsx</fileName><fileSize>10</fileSize></ESFileInfo>" +
                       "</Result></GetFilesResult></GetFilesResponse>");
            var config = Configuration.Instance;
            config.Storages.Clear();
            config.Storages.Add(new StorageSettings { Name = "Docs", Url = "https://files.example/Docs/", StorageType = StorageType.SP, PolicySettings = new DrivePolicySettings { OTPFormats = new List<OtpFormat>() } });
            ReInit("secret-5", config.Storages.ConvertAll(s => s.ToStorageInfo()));

            // As the explorer opens the folder "Reports" of the drive.
            var files = StorageSoapHandler.Instance.GetFiles("Docs", "Reports").Result;

            Assert.Equal(new[] { @"Docs\Reports\q1.xlsx" }, files.Files.Select(f => f.RelativePath).ToArray());
        }

        [Fact]
        public void FailedListingAnswerBecomesAnErrorWithTheServersCode()
        {
            _server.On("share.asmx", "Login", LoginAnswer($"<ResultCode>0</ResultCode><Result>{Token}</Result>"))
                   .On("storage.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>{StorageToken}</Result></LoginResult></LoginResponse>")
                   .On("storage.asmx", "GetFiles", $"<GetFilesResponse{Tempuri}><GetFilesResult><ResultCode>-5</ResultCode><ErrorMessage>Folder not found</ErrorMessage></GetFilesResult></GetFilesResponse>");
            ReInit("secret-4", ConfiguredStorages());

            var error = Assert.Throws<SoapHandlerException>(() => StorageSoapHandler.Instance.GetFiles("Docs", "Missing", false, false, null));

            Assert.Equal(-5, error.ErrorCode);
            Assert.Equal("Folder not found", error.ErrorMessage);
        }

        [Fact]
        public void ExternalGroupAnswerWithoutAResultIsReportedAsSuch()
        {
            _server.On("share.asmx", "Login", LoginAnswer($"<ResultCode>0</ResultCode><Result>{Token}</Result>"))
                   .On("share.asmx", "CreateExternalGroup", $"<CreateExternalGroupResponse{Tempuri} />");
            ReInit("secret-6");
            Assert.True(_manager.Login());

            var error = Assert.Throws<SoapHandlerException>(() => ShareSoapHandler.Instance.CreateExternalGroup("Partners", new EsShare2.ExternalRecipient[0]));

            Assert.Equal("The response is null!", error.ErrorMessage);
        }

        [Fact]
        public void RemovingARecipientWhoseAnswerHasNoResultIsNoSuccess()
        {
            _server.On("share.asmx", "Login", LoginAnswer($"<ResultCode>0</ResultCode><Result>{Token}</Result>"))
                   .On("share.asmx", "DeleteExternalRecipient", $"<DeleteExternalRecipientResponse{Tempuri} />");
            ReInit("secret-7");
            Assert.True(_manager.Login());

            var error = Assert.Throws<SoapHandlerException>(() => ShareSoapHandler.Instance.DeleteExternalRecipient(7, EsShare2.ShareRecipientType.External));

            Assert.Equal(SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR, error.ErrorCode);
        }
    }
}
