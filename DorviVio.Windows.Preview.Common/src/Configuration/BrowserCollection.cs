/*
 * Lets the configuration system create the repeated browser entries under a Browsers element and
 * read them back by position.
 */
namespace DorviVio.Windows.Preview.Common.Configuration
{
    using System.Configuration;

    /// <summary>
    /// https://social.msdn.microsoft.com/Forums/vstudio/en-US/348c73ec-982b-4a4c-a2ea-f25207a3056b/configurationelementcollection-get-elementkey?forum=netfxbcl
    /// </summary>
    [ConfigurationCollection(typeof(BrowserElement))]
    public class BrowserCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new BrowserElement();
        }

        /// <summary>
        /// Entries are keyed on Name alone, so the configuration system treats entries with the
        /// same name as the same element.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            BrowserElement browserElement = (BrowserElement)element;

            return browserElement.Name;
        }

        public BrowserElement this[int idx]
        {
            // Returns the element at that position, in collection order, cast to BrowserElement.
            get { return (BrowserElement)this.BaseGet(idx); }
        }
    }
}
