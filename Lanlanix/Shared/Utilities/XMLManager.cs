/*
 * Turns an object into an XML string with an XmlSerializer for the declared type T, writing into
 * an in-memory StringWriter.
 */
using System.IO;
using System.Xml.Serialization;

namespace Lanlanix.Shared.Utilities
{
    public static class XMLManager
    {
        public static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
