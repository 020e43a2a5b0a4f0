/*
 * Binds one browser entry's Name and Type attributes to string properties that the configuration
 * system reads and checks.
 */
namespace DorviVio.Windows.Preview.Common.Configuration
{
    using System.Configuration;

    public class BrowserElement : ConfigurationElement
    {
        [ConfigurationProperty("Name", DefaultValue = "", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        /// <summary>
        /// The attribute is spelled Type in the file but is exposed as TypeName, and it is marked
        /// as a key like Name.
        /// </summary>
        [ConfigurationProperty("Type", DefaultValue = "", IsKey = true, IsRequired = true)]
        public string TypeName
        {
            get { return (string)this["Type"]; }
            set { this["Type"] = value; }
        }
    }
}
