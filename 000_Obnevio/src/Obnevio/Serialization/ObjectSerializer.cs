using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Serialization
{
    /// <summary>
    /// Writes any object as one element that carries its type, so that it can be read back without
    /// knowing the type beforehand: simple values as text, other objects through XmlSerializer, null as
    /// an empty element without a type.
    /// </summary>
    public class ObjectSerializer
    {
        private const string TypeAttribute = "Type";

        private static readonly ObjectSerializer instance = new ObjectSerializer();

        public static ObjectSerializer Instance
        {
            get { return instance; }
        }

        /// <summary>Gives the element written for the value as a string.</summary>
        public string Serialize<T>(T value, string elementName)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(builder, false))
            {
                this.Serialize(value, writer, elementName);
            }
            return builder.ToString();
        }

        public void Serialize<T>(T value, XmlWriter writer)
        {
            this.Serialize(value, writer, null);
        }

        /// <summary>Writes the value as an element of that name (by default the name of the value's type).</summary>
        public void Serialize<T>(T value, XmlWriter writer, string elementName)
        {
            object boxed = value;
            Type type = boxed == null ? typeof(T) : boxed.GetType();
            writer.WriteStartElement(elementName ?? type.Name);
            if (boxed != null)
            {
                writer.WriteAttributeString(TypeAttribute, type.AssemblyQualifiedName);
                if (XmlUtility.IsSimpleType(type))
                    writer.WriteString(XmlUtility.ToXmlString(boxed));
                else
                    CreateSerializer(type).Serialize(writer, boxed);
            }
            writer.WriteEndElement();
        }

        public T Deserialize<T>(XmlReader reader)
        {
            return this.Deserialize<T>(reader, null);
        }

        /// <summary>
        /// Reads an element written by Serialize (of that name, when one is given) and leaves the reader
        /// after it.
        /// </summary>
        public T Deserialize<T>(XmlReader reader, string elementName)
        {
            reader.MoveToContent();
            if (elementName != null)
                XmlUtility.VerifyElementName(reader, elementName);
            string typeName = reader.GetAttribute(TypeAttribute);
            if (typeName == null)
            {
                XmlUtility.ReadEmptyElement(reader);
                return default(T);
            }
            Type type = Type.GetType(typeName, true);
            if (XmlUtility.IsSimpleType(type))
                return (T)XmlUtility.FromXmlString(reader.ReadElementContentAsString(), type);
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return default(T);
            reader.MoveToContent();
            T result = (T)CreateSerializer(type).Deserialize(reader);
            reader.MoveToContent();
            reader.ReadEndElement();
            return result;
        }

        private static XmlSerializer CreateSerializer(Type type)
        {
            return new XmlSerializer(type);
        }
    }
}
