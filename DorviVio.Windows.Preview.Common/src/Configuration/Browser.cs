/*
 * Plain pair of a browser name and control type name, which PreviewSection builds from each
 * configured entry.
 */
namespace DorviVio.Windows.Preview.Common.Configuration
{
    using System.Windows.Controls;

    public class Browser
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public Browser()
        {
            this.Name = "Internet Explorer";
            // A new instance defaults to the WPF WebBrowser control's full type name.
            this.TypeName = typeof(WebBrowser).FullName;
        }
    }
}
