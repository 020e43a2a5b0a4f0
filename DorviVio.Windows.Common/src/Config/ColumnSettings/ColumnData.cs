/*
 * Holds one list column's saved layout (its name, width and display position) as XML attributes.
 * The parameterless constructor lets XmlSerializer create instances when reading.
 */
namespace DorviVio.Windows.Common.Config.ColumnSettings
{
    public class ColumnData
    {
        public ColumnData() { }

        public ColumnData(string name, int columnWidth, int displayIndex)
        {
            Name = name;
            ColumnWidth = columnWidth;
            DisplayIndex = displayIndex;
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int ColumnWidth { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int DisplayIndex { get; set; }
    }
}
