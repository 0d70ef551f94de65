using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for RM Event Date.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementEventDate : ILfSerializable, ICloneable, IEquatable<RecordsManagementEventDate>
    {
        private const string XmlElementName = "EventDate";
        private const string EventIdXmlAttName = "Id";
        private const string DateXmlAttName = "Date";
        private const string NameXmlAttName = "Name";
        private const string DescriptionXmlAttName = "Description";

        /// <summary>
        /// Gets or sets Event Date ID.
        /// </summary>
        /// <value>The Event Date ID.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Event Date.
        /// </summary>
        /// <value>The Event Date.</value>
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets Event Date Name.
        /// </summary>
        /// <value>The Event Date Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Event Date Description.
        /// </summary>
        /// <value>The Event Date Description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Create a new instance of <see cref="RecordsManagementEventDate"/>.
        /// </summary>
        public RecordsManagementEventDate() { }

        /// <inheritdoc />
        public object Clone()
        {
            // A shallow copy is enough because every field is an int or an immutable string.
            return this.MemberwiseClone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Unlike the string attributes, this read passes no default, so what happens when
                // Id is absent rests on XmlUtility.
                this.Id = XmlUtility.GetAttributeAsInt32(reader, EventIdXmlAttName);
                this.Date = XmlUtility.GetAttributeAsString(reader, DateXmlAttName, string.Empty);
                this.Name = XmlUtility.GetAttributeAsString(reader, NameXmlAttName, string.Empty);
                this.Description = XmlUtility.GetAttributeAsString(reader, DescriptionXmlAttName, string.Empty);

                // Consumes the element so the reader ends on the next sibling, which the caller's
                // next check reads by name.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                // Any other element name is rejected, so callers must position the reader on
                // EventDate first.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, EventIdXmlAttName, this.Id);
            // Date, Name and Description are written exactly as held; ReadXml turns an absent
            // attribute into an empty string.
            writer.WriteAttributeString(DateXmlAttName, this.Date);
            writer.WriteAttributeString(NameXmlAttName, this.Name);
            writer.WriteAttributeString(DescriptionXmlAttName, this.Description);
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementEventDate other)
        {
            if (other == null) { return false; }

            // Comparison is ordinal and case-sensitive on every string, so "a" and "A" are
            // different dates.
            if (this.Id != other.Id
                || !string.Equals(this.Date, other.Date)
                || !string.Equals(this.Name, other.Name)
                || !string.Equals(this.Description, other.Description))
            {
                return false;
            }

            return true;
        }
    }
}
