using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Encode.Utilities
{
    /// <summary>
    /// XML text of the request and reply entities, as XmlSerializer writes and reads them.
    /// </summary>
    public static class Serializer
    {
        public static string ObjectToStringXML<T>(T value, CultureInfo culture)
        {
            using (var writer = new StringWriter(culture))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T XmlDeserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
