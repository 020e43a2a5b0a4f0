using System;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Config_v0;
using DorviVio.Windows.Common.Config_v3;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Common.Config;
using Xunit;

namespace DorviVio.Windows.Common.Tests
{
    [Collection("Shared state")]
    public class ConfigurationTests
    {
        private static readonly string ConfigFile = Path.Combine(TestSettings.Dir, "Configuration.xml");

        public ConfigurationTests()
        {
            TestSettings.Reset();
        }

        [Fact]
        public void NewConfigurationIsStampedSavedEncryptedAndReloaded()
        {
            var config = Configuration.Instance;
            Assert.Equal(Configuration.CURRENT_VERSION, config.Version);
            Assert.StartsWith("***", File.ReadAllText(ConfigFile));

            config.UserSettings.HomeFolder = TestSettings.Dir;
            config.Storages.Add(new StorageSettings { Name = "Docs", Url = "https://files.example/docs/" });
            Configuration.Save();

            CommonSettings.Reload();
            Configuration.Reload();
            Assert.Equal("Docs", Configuration.Instance.Storages.Single().Name);
            Assert.Equal("Docs", Configuration.Instance.GetSiteByRelativePath(@"docs\a.txt").Name);
            Assert.Equal(TestSettings.Dir, File.ReadAllText(Configuration.ESFolderLink));
        }

        [Fact]
        public void Version0FileMovesItsConnectionIntoCommonSettings()
        {
            new SettingsSerializer<Configuration_v0>().Save(new Configuration_v0
            {
                DorviVio = new ESConnection_v0 { Url = "https://files.example/ws", IsUsingAD = true, SyncES = 9, ShowNotifications = true },
                AutoProvision = false,
                LastConfigRetrieval = new DateTime(2020, 1, 2),
            });

            Configuration.Reload();

            var common = CommonSettings.Instance;
            Assert.Equal("https://files.example/ws", common.Url);
            Assert.True(common.IsSSO);
            Assert.Equal(9, common.SyncInterval);
            Assert.True(common.IsShowNotifications);
            Assert.False(common.IsAutoProvision);
            Assert.Equal(new DateTime(2020, 1, 2), SyncStateSettings.Instance.LastConfigRetrieval);
            Assert.Equal(Configuration.CURRENT_VERSION, new SettingsSerializer<Configuration>().Load().Version);
        }

        [Fact]
        public void Version2FileTakesUserAndStoragesFromTheV3Layout()
        {
            var old = new Configuration_v3 { Version = 2 };
            old.UserSettings.UserName = "jroe";
            old.UserSettings.ExternalSharing = true;
            old.UserSettings.DefaultShareDuration = 7;
            old.Storages.Add(new StorageSettings_v3 { Name = "Docs", Url = "https://files.example/docs/", StorageType = Provision.StorageType.SP });
            new SettingsSerializer<Configuration_v3>().Save(old);

            Configuration.Reload();

            var config = Configuration.Instance;
            Assert.Equal(Configuration.CURRENT_VERSION, config.Version);
            Assert.Equal("jroe", config.UserSettings.UserName);
            var storage = config.Storages.Single();
            Assert.Equal("Docs", storage.Name);
            Assert.True(storage.PolicySettings.ExternalSharing);
            Assert.Equal(7, storage.PolicySettings.DefaultShareDuration);
        }

        [Fact]
        public void ProxySettingsKeepThePasswordEncodedAndChooseTheProxy()
        {
            var proxy = CommonSettings.Instance.Proxy;
            proxy.Type = SoapProxyType.UseCustomProxy;
            proxy.Url = "http://127.0.0.1:3128";
            proxy.Username = "proxyuser";
            proxy.PasswordDecrypted = "pä55";
            CommonSettings.Save();
            Assert.DoesNotContain("pä55", File.ReadAllText(Path.Combine(TestSettings.Dir, "DorviVio.configuration")));

            CommonSettings.Reload();
            proxy = CommonSettings.Instance.Proxy;
            Assert.Equal("pä55", proxy.PasswordDecrypted);

            var handler = new SoapHandler(null);
            var system = new System.Net.WebProxy("http://127.0.0.2:8080");
            handler.SetUseProxy(proxy.Type, proxy.Url, proxy.UseDefaultCredentials, proxy.Username, proxy.PasswordDecrypted);
            var custom = (System.Net.WebProxy)handler.GetProxy(system);
            Assert.Equal(new Uri("http://127.0.0.1:3128/"), custom.Address);
            Assert.True(custom.BypassProxyOnLocal);
            Assert.Equal("pä55", ((System.Net.NetworkCredential)custom.Credentials).Password);

            handler.SetUseProxy(SoapProxyType.UseSystemProxy, null, false, null, null);
            Assert.Same(system, handler.GetProxy(system));

            handler.SetUseProxy(SoapProxyType.Auto, null, false, null, null);
            Assert.Null(handler.GetProxy(system));
        }
    }
}
