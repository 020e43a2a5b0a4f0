/*
 * Extension helpers that convert objects to and from XML with XmlSerializer. Deserialization
 * encodes the string with the given encoding, or UTF-8 by default, and reads the bytes back
 * through a StreamReader using that same encoding. Serialization writes into a MemoryStream
 * through an XmlWriter that uses UTF-8 without a byte order mark and without an XML declaration.
 * SerializeToXml then decodes those bytes as UTF-8.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DorviVio.Desktop.Core.Helper
{
    public static class XmlHelper
    {
        public static T DeserializeFromXml<T>(this string xml, Encoding encoding = null)
        {
            T result;
            // The same encoding is used here to encode and in DeserializeFromStream to decode, so
            // the text survives the round trip.
            using (var memoryStream = new MemoryStream((encoding ?? Encoding.UTF8).GetBytes(xml)))
                result = DeserializeFromStream<T>(memoryStream, encoding);
            return result;
        }

        public static T DeserializeFromStream<T>(Stream stream, Encoding encoding = null)
        {
            T result;
            var xmlSerializer = new XmlSerializer(typeof(T));

            // Disposing the reader also disposes the stream passed in.
            using (var streamReader = new StreamReader(stream, encoding ?? Encoding.UTF8))
                result = (T)xmlSerializer.Deserialize(streamReader);

            return result;
        }

        public static string SerializeToXml(this object objToXml, bool includeNameSpace = true)
        {
            var memoryStream = new MemoryStream();
            SerializeToXmlMemoryStream(objToXml, memoryStream, includeNameSpace);
            // ToArray returns every written byte, whatever the stream's position.
            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        public static MemoryStream SerializeToXmlMemoryStream(object objToXml, MemoryStream memoryStream,
            bool includeNameSpace = true)
        {
            // A null stream is replaced by a new one, and the target stream is returned in either
            // case.
            var targetStream = memoryStream ?? new MemoryStream();
            var xmlSerializer = new XmlSerializer(objToXml.GetType());
            var xmlWriterSettings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                OmitXmlDeclaration = true
            };
            var xmlWriter = XmlWriter.Create(targetStream, xmlWriterSettings);

            if (includeNameSpace)
            {
                xmlSerializer.Serialize(xmlWriter, objToXml);
            }
            else
            {
                // The empty namespace set stops the serializer from adding its default xsi and xsd
                // namespace declarations to the root element.
                var namespaces = new XmlSerializerNamespaces(new[] {XmlQualifiedName.Empty});
                namespaces.Add("", "");
                xmlSerializer.Serialize(xmlWriter, objToXml, namespaces);
            }
            return targetStream;
        }
    }
}
