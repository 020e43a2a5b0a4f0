/*
 * Wraps XmlSerializer for converting objects to and from XML, in both generic and Type-based
 * forms. String input is turned into bytes with the given encoding (UTF-8 when null) and read back
 * through a StreamReader using that same encoding. Serialization writes UTF-8 without a byte order
 * mark or XML declaration into a memory stream. SerializeToXml then decodes that buffer as UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Xml.Schema;

namespace GalsaRio.Common.Utils
{
    public class XmlUtil
    {
        public static T DeserializeFromXml<T>(string xml, Encoding encoding = null)
        {
            T trackItem;
            // Encoding and decoding with the same encoding keeps characters intact in the round
            // trip through bytes.
            using (var ms = new MemoryStream((encoding ?? Encoding.UTF8).GetBytes(xml)))
            {
                trackItem = DeserializeFromStream<T>(ms, encoding);
            }
            return trackItem;
        }

        public static T DeserializeFromStream<T>(Stream stream, Encoding encoding = null)
        {
            T trackItem;
            var serializer = new XmlSerializer(typeof(T));
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // reused after this call.
            using (var sr = new StreamReader(stream, encoding ?? Encoding.UTF8))
            {
                trackItem = (T)serializer.Deserialize(sr);
            }
            return trackItem;
        }
        public static object DeserializeFromXml(Type type, string xml, Encoding encoding = null)
        {
            object trackItem;
            using (var ms = new MemoryStream((encoding ?? Encoding.UTF8).GetBytes(xml)))
            {
                trackItem = DeserializeFromStream(type, ms, encoding);
            }
            return trackItem;
        }

        public static object DeserializeFromStream(Type type, Stream stream, Encoding encoding = null)
        {
            object trackItem;
            var serializer = new XmlSerializer(type);
            using (var sr = new StreamReader(stream, encoding ?? Encoding.UTF8))
            {
                trackItem = serializer.Deserialize(sr);
            }
            return trackItem;
        }

        public static string SerializeToXml(object objToXml, bool includeNameSpace = true)
        {
            MemoryStream memDs = new MemoryStream();
            SerializeToXmlMemoryStream(objToXml, memDs, includeNameSpace);
            // ToArray copies the whole buffer regardless of where the stream position was left
            // after writing.
            return Encoding.UTF8.GetString(memDs.ToArray());
        }

        public static MemoryStream SerializeToXmlMemoryStream(object objToXml, MemoryStream memoryStream, bool includeNameSpace = true)
        {
            MemoryStream memDs = memoryStream;
            // A null stream is replaced by a new one; the returned stream is not rewound, so
            // callers reading it must reset its position first.
            if (memDs == null)
            {
                memDs = new MemoryStream();
            }
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces(new XmlQualifiedName[]{new XmlQualifiedName(string.Empty)});
            // The serializer is built from the runtime type, so a derived object is serialized
            // with its own members; a null objToXml throws NullReferenceException here.
            var serializer = new XmlSerializer(objToXml.GetType());
            XmlWriterSettings settings = new XmlWriterSettings
            { 
                Encoding = new UTF8Encoding(false), 
                OmitXmlDeclaration = true 
            };
            XmlWriter writer = XmlWriter.Create(memDs, settings);
            
            if (includeNameSpace)
            {
                serializer.Serialize(writer, objToXml);
            }
            else
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace makes XmlSerializer omit its
                // default xsi and xsd namespace declarations on the root element.
                namespaces.Add("", "");
                serializer.Serialize(writer, objToXml, namespaces);
            }
            return memDs;
        }
    }
}
