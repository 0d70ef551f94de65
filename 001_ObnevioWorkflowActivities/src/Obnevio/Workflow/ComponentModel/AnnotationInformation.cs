/*
 * Holds one annotation's id, entry and page, plus a name-to-integer map of location values, and
 * turns them to and from an Annotation XML element. The three numbers travel as attributes and
 * each location value as a nested Location child that carries its name, so ReadXml and WriteXml
 * must keep these names in step. Location values are set and read by name through the private
 * dictionary, the only state besides the three numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The annotation an activity added: its id, entry and page, and its location (Left, Top) by name.
    /// </summary>
    [Serializable]
    public class AnnotationInformation : ILfSerializable
    {
        /// <summary>
        /// ReadXml checks for this element name and WriteXml emits it, so changing it stops XML
        /// already written from being read.
        /// </summary>
        private const string XmlElementName = "Annotation";
        /// <summary>
        /// Uses the default case-sensitive comparer; setting a name again overwrites it, so each
        /// name appears only once in the XML.
        /// </summary>
        private readonly Dictionary<string, int> location = new Dictionary<string, int>();

        public AnnotationInformation()
        {
        }

        public AnnotationInformation(int id, int entryId, int pageNumber)
        {
            Id = id;
            EntryId = entryId;
            PageNumber = pageNumber;
        }

        public int Id { get; set; }

        public int EntryId { get; set; }

        public int PageNumber { get; set; }

        public void SetLocationProperty(string name, int value)
        {
            location[name] = value;
        }

        /// <summary>A location property never set reads 0.</summary>
        public int GetLocationProperty(string name)
        {
            int value;
            return location.TryGetValue(name, out value) ? value : 0;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not on an Annotation element, neither the reader nor this object
            // changes, so the caller must position the reader first.
            if (reader.Name != XmlElementName)
                return;
            // int.Parse throws when an attribute is missing or is not a whole number.
            Id = int.Parse(reader.GetAttribute("Id"));
            EntryId = int.Parse(reader.GetAttribute("Entry"));
            PageNumber = int.Parse(reader.GetAttribute("Page"));
            // IsEmptyElement must be read before Read moves off the start tag; a self-closing
            // element has no children or end tag to consume.
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;
            location.Clear();
            // Each child's Name attribute becomes the key and its content the value;
            // ReadElementContentAsInt moves past the child, so the loop ends at the first node
            // that is not an element.
            while (reader.NodeType == XmlNodeType.Element)
                location[reader.GetAttribute("Name")] = reader.ReadElementContentAsInt();
            // Consumes the closing Annotation tag and leaves the reader after the element.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Id", Id.ToString());
            writer.WriteAttributeString("Entry", EntryId.ToString());
            writer.WriteAttributeString("Page", PageNumber.ToString());
            foreach (KeyValuePair<string, int> item in location)
            {
                writer.WriteStartElement("Location");
                writer.WriteAttributeString("Name", item.Key);
                // WriteValue writes the int in XML form, which ReadElementContentAsInt reads back;
                // children follow the dictionary's enumeration order.
                writer.WriteValue(item.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
