using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GalsaRio.Log;

namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// The user's file filters, kept in their own XML file beside the settings.
    /// </summary>
    public class FileFiltersSettings
    {
        public List<DefaultFileFilter> FileFilters { get; set; } = new List<DefaultFileFilter>();

        /// <summary>
        /// A missing or unreadable file gives an empty filter list.
        /// </summary>
        public static FileFiltersSettings LoadFromFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    var serializer = new XmlSerializer(typeof(FileFiltersSettings));
                    using (var reader = new XmlTextReader(fileName) { XmlResolver = null })
                    {
                        return serializer.Deserialize(reader) as FileFiltersSettings ?? new FileFiltersSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "FileFiltersSettings.LoadFromFile: {0}", fileName);
            }

            return new FileFiltersSettings();
        }

        public void SaveToFile(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            var serializer = new XmlSerializer(typeof(FileFiltersSettings));
            using (var writer = new StreamWriter(fileName))
            {
                serializer.Serialize(writer, this);
            }
        }
    }
}
