using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.WebView2;
using Xunit;

namespace DorviVio.Windows.Preview.Modules.Pre.Tests
{
    public class InstallInfoTests
    {
        [Fact]
        public void WebView2IsInstalledOnlyWithAVersion()
        {
            // This machine has no WebView2 runtime: the failed probe reads as not installed.
            var info = Detector.GetInfo();

            Assert.Equal("", info.Version);
            Assert.Equal(InstallType.NotInstalled, info.InstallType);
            Assert.Equal(InstallType.EVERGREEN, new InstallInfo("120.0.2210.91").InstallType);
        }
    }
}
