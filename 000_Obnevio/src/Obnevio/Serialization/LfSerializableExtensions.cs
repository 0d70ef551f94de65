using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Obnevio.Serialization
{
    /// <summary>
    /// Reads and writes an <see cref="ILfSerializable"/> from and to XML text, and its ReadXml/WriteXml
    /// without a version or service provider.
    /// </summary>
    public static class LfSerializableExtensions
    {
        public static void ReadXml(this ILfSerializable value, XmlReader reader)
        {
            value.ReadXml(reader, null, null);
        }

        public static void WriteXml(this ILfSerializable value, XmlWriter writer)
        {
            value.WriteXml(writer, null);
        }

        /// <summary>Gives the object's element as XML text, without a declaration.</summary>
        public static string SaveXml(this ILfSerializable value)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(builder, false))
            {
                value.WriteXml(writer, null);
            }
            return builder.ToString();
        }

        public static void LoadXml(this ILfSerializable value, string xml, string elementName)
        {
            LoadXml(value, xml, elementName, null, null, true);
        }

        public static void LoadXml(this ILfSerializable value, string xml, Version version, IServiceProvider provider)
        {
            LoadXml(value, xml, null, version, provider, true);
        }

        /// <summary>
        /// Reads the object from XML text whose root element (when elementName is given) must have that
        /// name: otherwise an error is thrown, or with throwException false the object is left as it is.
        /// </summary>
        public static void LoadXml(this ILfSerializable value, string xml, string elementName, Version version, IServiceProvider provider, bool throwException)
        {
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                reader.MoveToContent();
                if (elementName != null && !reader.IsStartElement(elementName))
                {
                    if (throwException)
                        reader.ThrowUnexpectedElementError(elementName);
                    return;
                }
                value.ReadXml(reader, version, provider);
            }
        }
    }
}
