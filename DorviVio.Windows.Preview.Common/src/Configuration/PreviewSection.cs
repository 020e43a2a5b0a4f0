/*
 * Reads the Preview section of the application configuration and exposes its browser entries
 * through IPreviewConfig as plain Browser objects. GetConfig is the entry point, and the typed
 * BrowsersList holds the raw elements that Browsers copies.
 */
namespace DorviVio.Windows.Preview.Common.Configuration
{
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.Linq;
    using DorviVio.Windows.Preview.Common.Interfaces;

    public class PreviewSection : ConfigurationSection, IPreviewConfig
    {
        public static IPreviewConfig GetConfig()
        {
            // Falling back to a fresh section means callers get an object rather than null, and a
            // missing section yields no browsers.
            return (IPreviewConfig)ConfigurationManager.GetSection("Preview") ?? new PreviewSection();
        }

        public ReadOnlyCollection<Browser> Browsers
        {
            get
            {
                // Builds a new list on each read by copying Name and TypeName from every element,
                // so later edits to the copies do not reach the section.
                return new ReadOnlyCollection<Browser>(this.BrowsersList
                    .OfType<BrowserElement>()
                    .ToList()
                    .ConvertAll(t => new Browser { Name = t.Name, TypeName = t.TypeName }));
            }
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/desktop/winforms/configuration/how-to-define-custom-configuration-collections
        /// </summary>
        [ConfigurationProperty("Browsers")]
        [ConfigurationCollection(typeof(BrowserCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public BrowserCollection BrowsersList
        {
            get { return (BrowserCollection)this["Browsers"]; }
        }
    }
}
