using System;
using System.IO;
using GalsaRio.Common.Config;
using GalsaRio.Common.Helpers.DeviceId;
using Xunit;

namespace GalsaRio.Common.Tests
{
    [SerializerSettings("secret.xml", IsEncrypted = true, BackupCount = 2)]
    [SerializerEvents(AfterLoad = nameof(Loaded))]
    public class SecretSettings : SettingsBase<SecretSettings>
    {
        public static int Loads;
        public string Name { get; set; }
        public int Version { get; set; }

        public static void Loaded(SecretSettings instance)
        {
            Loads++;
        }
    }

    public class SettingsSerializerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SettingsSerializerTests()
        {
            new DeviceIdHelper();
        }

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void SaveAndLoad_EncryptsTheFile_KeepsBackups_AndCallsAfterLoad()
        {
            var serializer = new SettingsSerializer<SecretSettings>(_dir);
            Assert.False(serializer.FileExists());
            Assert.NotNull(serializer.Load());

            for (int v = 1; v <= 4; v++)
            {
                serializer.Save(new SecretSettings { Name = "user", Version = v });
            }
            string file = Path.Combine(_dir, "secret.xml");
            Assert.StartsWith("***", File.ReadAllText(file));
            Assert.True(File.Exists(file + ".bak2"));
            Assert.False(File.Exists(file + ".bak3"));

            int loads = SecretSettings.Loads;
            Assert.Equal(4, serializer.Load().Version);
            Assert.Equal(loads + 1, SecretSettings.Loads);

            File.WriteAllText(file, "broken");
            Assert.Equal(3, serializer.Load().Version);
        }

        [Fact]
        public void SettingsBase_GivesANewInstanceWhenTheFileCannotBeRead()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "secret.xml"), "broken");

            Assert.Null(new SettingsSerializer<SecretSettings>(_dir).Load());
            Assert.Null(SecretSettings.Load(_dir).Name);
        }
    }
}
