using System.Linq;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils;
using Xunit;

namespace DorviVio.Windows.Preview.Modules.Pre.Tests
{
    public class PresentBrowser
    {
        public static bool IsInstalled => true;
    }

    public class AbsentBrowser
    {
        public static bool IsInstalled => false;
    }

    public class UnmarkedBrowser
    {
    }

    public class BrowsersListTests
    {
        [Fact]
        public void KeepsOnlyConfiguredBrowsersThatAreInstalled()
        {
            // App.config lists a missing type, Edge (no WebView2 runtime here), one that says it is
            // not installed, one without IsInstalled and one that is installed.
            Assert.Equal(new[] { "Present" }, BrowsersList.SupportedBrowsers.Select(b => b.Key));
            Assert.Equal(typeof(PresentBrowser), BrowsersList.DefaultBrowser.Value);
        }
    }
}
