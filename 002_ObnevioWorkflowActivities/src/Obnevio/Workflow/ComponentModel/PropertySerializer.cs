using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Writes a property value as one element named after the property, and reads it back as the
    /// requested type. How the value is written follows its own type: an ILfSerializable writes
    /// itself inside the element, a list of simple values writes one Item element per value, a
    /// simple value is the element's text, anything else goes through XmlSerializer. A null value is
    /// an empty element and reads back as the type's default.
    /// </summary>
    public static class PropertySerializer
    {
        private const string XmlElementItem = "Item";

        public static void Serialize(object value, XmlWriter writer, string propertyName)
        {
            writer.WriteStartElement(propertyName);
            ILfSerializable serializable = value as ILfSerializable;
            if (serializable != null)
                serializable.WriteXml(writer, null);
            else if (value != null && XmlUtility.IsSimpleType(value.GetType()))
                writer.WriteString(XmlUtility.ToXmlString(value));
            else if (value is IEnumerable && ItemType(value.GetType()) != null)
            {
                foreach (object item in (IEnumerable)value)
                    writer.WriteElementString(XmlElementItem, XmlUtility.ToXmlString(item));
            }
            else if (value != null)
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            writer.WriteEndElement();
        }

        /// <summary>The type argument only names the declared type; the value's own type decides the form.</summary>
        public static void Serialize<T>(object value, XmlWriter writer, string propertyName)
        {
            Serialize(value, writer, propertyName);
        }

        /// <summary>
        /// Reads the element of that name (any other element throws) and leaves the reader after it.
        /// </summary>
        public static T Deserialize<T>(XmlReader reader, string propertyName)
        {
            reader.MoveToContent();
            XmlUtility.VerifyElementName(reader, propertyName);
            Type type = typeof(T);
            if (reader.IsEmptyElement && !typeof(ILfSerializable).IsAssignableFrom(type) && ItemType(type) == null)
            {
                reader.Read();
                return type == typeof(string) ? (T)(object)string.Empty : default(T);
            }
            if (XmlUtility.IsSimpleType(type))
                return (T)XmlUtility.FromXmlString(reader.ReadElementContentAsString(), type);

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement(propertyName);
            object result;
            if (typeof(ILfSerializable).IsAssignableFrom(type))
            {
                if (isEmpty)
                    return default(T);
                ILfSerializable serializable = (ILfSerializable)Activator.CreateInstance(type);
                reader.MoveToContent();
                serializable.ReadXml(reader, null, null);
                result = serializable;
            }
            else if (ItemType(type) != null)
            {
                Type itemType = ItemType(type);
                IList list = (IList)Activator.CreateInstance(type);
                if (isEmpty)
                    return (T)list;
                while (reader.MoveToContent() == XmlNodeType.Element)
                    list.Add(XmlUtility.FromXmlString(reader.ReadElementContentAsString(), itemType));
                result = list;
            }
            else
            {
                reader.MoveToContent();
                result = new XmlSerializer(type).Deserialize(reader);
            }
            reader.MoveToContent();
            reader.ReadEndElement();
            return (T)result;
        }

        // The simple item type of a list type (List<string>, Collection<string>...), or null.
        private static Type ItemType(Type type)
        {
            if (!typeof(IList).IsAssignableFrom(type))
                return null;
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IList<>) && XmlUtility.IsSimpleType(face.GetGenericArguments()[0]))
                    return face.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
