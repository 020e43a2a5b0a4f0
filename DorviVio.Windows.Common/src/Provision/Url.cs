/*
 * XML element whose text becomes Value and whose edit attribute becomes Editable.
 */
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    public class Url
    {

        [XmlAttribute("edit")]
        public bool Editable;

        [XmlText]
        public string Value;
    }
}
