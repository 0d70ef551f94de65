using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for Retention Schedule.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RetentionScheduleInfo : ICloneable, ILfSerializable
    {
        /// <summary>
        /// The same attributes as RecordsManagementRSOptions under a different element name, so the
        /// two XML forms cannot be swapped.
        /// </summary>
        private const string XmlElementName = "RetentionScheduleInfo";
        private const string XmlAttributeId = "Id";
        private const string XmlAttributeName = "Name";
        private const string XmlAttributeType = "Type";
        private const string XmlAttributeRetainFor = "RetainFor";
        private const string XmlAttributeLocation = "Location";
        private const string XmlAttributeKeepMetadata = "KeepMetadata";
        private const string XmlAttributeAltEvent = "AltEvent";
        private const string XmlAttributeAltSchedule = "AltSchedule";

        /// <summary>
        /// Gets or sets Retention Schedule ID.
        /// </summary>
        /// <value>The Retention Schedule ID.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Name.
        /// </summary>
        /// <value>The Retention Schedule Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Type.
        /// </summary>
        /// <value>The Retention Schedule Type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets retained duration.
        /// </summary>
        /// <value> Retained duration. </value>
        public int RetainFor { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Location.
        /// </summary>
        /// <value>The Retention Schedule Location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets whether to keep metadata with stub.
        /// </summary>
        /// <value>True to keep metadata with stub else false.</value>
        public bool? KeepMetadata { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Alt Event.
        /// </summary>
        /// <value>The Retention Schedule Alt Event.</value>
        public string AltEvent { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Alt Schedule.
        /// </summary>
        /// <value>The Retention Schedule Alt Schedule.</value>
        public string AltSchedule { get; set; }

        /// <summary>
        /// Returns the Retention Schedule Name as a string.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string rather than null when Name is unset, which suits list and
            // combo displays.
            return Name ?? string.Empty;
        }

        /// <inheritdoc />
        public object Clone()
        {
            // A shallow copy is enough because every field is a value type, a nullable bool or an
            // immutable string.
            return MemberwiseClone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.Id = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId, 0);
                this.Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                this.Type = XmlUtility.GetAttributeAsString(reader, XmlAttributeType, string.Empty);
                this.RetainFor = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeRetainFor, 0);
                this.Location = XmlUtility.GetAttributeAsString(reader, XmlAttributeLocation, string.Empty);
                // A missing attribute reads as false, never null, so only code outside ReadXml
                // leaves KeepMetadata null.
                this.KeepMetadata = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeKeepMetadata, false);
                this.AltEvent = XmlUtility.GetAttributeAsString(reader, XmlAttributeAltEvent, string.Empty);
                this.AltSchedule = XmlUtility.GetAttributeAsString(reader, XmlAttributeAltSchedule, string.Empty);

                // Consumes the element and leaves the reader on the next sibling.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.Id);
            writer.WriteAttributeString(XmlAttributeName, this.Name);
            writer.WriteAttributeString(XmlAttributeType, this.Type);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRetainFor, this.RetainFor);
            writer.WriteAttributeString(XmlAttributeLocation, this.Location);
            // The nullable KeepMetadata is passed to the XmlUtility overload as is, so how null is
            // written rests on that overload.
            XmlUtility.WriteAttributeString(writer, XmlAttributeKeepMetadata, this.KeepMetadata);
            writer.WriteAttributeString(XmlAttributeAltEvent, this.AltEvent);
            writer.WriteAttributeString(XmlAttributeAltSchedule, this.AltSchedule);
            writer.WriteEndElement();
        }
    }
}
