/*
 * Holds a saved sort state as XML attributes: which key to sort by and whether the order is
 * descending.
 */
using System;

namespace DorviVio.Windows.Common.Config.ColumnSettings
{
    public class ColumnSortingData
    {
        public ColumnSortingData() { }

        /// <summary>
        /// A true sortDirection means descending order.
        /// </summary>
        public ColumnSortingData(string type, bool sortDirection)
        {
            Type = type;
            IsDescending = sortDirection;
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public bool IsDescending { get; set; }
    }
}
