using System;
using System.IO;
using DorviVio.Windows.Common.Config;
using GalsaRio.Common.Helpers.DeviceId;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// Points the settings files at a folder of this test run (before any settings class is
    /// touched) and gives the device key the encrypted files use.
    /// </summary>
    public static class TestSettings
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "dwc-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        static TestSettings()
        {
            Directory.CreateDirectory(Dir);
            GalsaRio.Common.Constants.ConfigPath = Dir;
            new DeviceIdHelper();
        }

        /// <summary>
        /// Deletes the settings files and loads every settings singleton afresh.
        /// </summary>
        public static void Reset()
        {
            foreach (var file in Directory.GetFiles(Dir))
                File.Delete(file);
            CommonSettings.Reload();
            SyncStateSettings.Reload();
            Configuration.Reload();
        }
    }
}
