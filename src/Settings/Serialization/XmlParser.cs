/*
 * Converts a T to and from an XML string with one XmlSerializer, built once per closed generic
 * type and shared by all calls. Deserialize throws InvalidOperationException on malformed XML or
 * an unexpected root element.
 */
using System.IO;
using System.Xml.Serialization;

namespace ElvoNo.Cccp.Settings.Serialization
{
    public static class XmlParser<T>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        public static string ToXml(T value)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T ToObject(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)Serializer.Deserialize(reader);
            }
        }
    }
}
