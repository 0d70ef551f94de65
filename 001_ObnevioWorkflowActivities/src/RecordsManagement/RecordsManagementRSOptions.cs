using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for Records Management Retention Schedule options.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementRSOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementRSOptions>
    {
        /// <summary>
        /// Xml Element Name.
        /// </summary>
        public const string XmlElementName = "RetentionScheduleOptions";
        private const string XmlAttributeId = "Id";
        private const string XmlAttributeName = "Name";
        private const string XmlAttributeType = "Type";
        private const string XmlAttributeRetainFor = "RetainFor";
        private const string XmlAttributeLocation = "Location";
        private const string XmlAttributeKeepMetadata = "KeepMetadata";
        private const string XmlAttributeAltEvent = "AltEvent";
        private const string XmlAttributeAltSchedule = "AltSchedule";

        /// <summary>
        /// Gets or sets RS ID.
        /// </summary>
        /// <value>The RS ID.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets RS Name.
        /// </summary>
        /// <value>The RS Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets RS Type.
        /// </summary>
        /// <value>The RS Type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets RS Retain For value.
        /// </summary>
        /// <value>The RS Retain For value.</value>
        public int RetainFor { get; set; }

        /// <summary>
        /// Gets or sets RS Location.
        /// </summary>
        /// <value>The RS Location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets whether to keep metadata with stub.
        /// </summary>
        /// <value>True to keep metadata with stub else false.</value>
        public bool KeepMetadata { get; set; }

        /// <summary>
        /// Gets or sets RS Alt Event name.
        /// </summary>
        /// <value>The RS Alt Event name.</value>
        public string AltEvent { get; set; }

        /// <summary>
        /// Gets or sets RS Alt Schedule name.
        /// </summary>
        /// <value>The RS Alt Schedule name.</value>
        public string AltSchedule { get; set; }

        /// <summary>
        /// Create a new instance of <see cref="RecordsManagementRSOptions"/>.
        /// </summary>
        public RecordsManagementRSOptions() { }

        /// <inheritdoc />
        public object Clone()
        {
            // A shallow copy is enough because every field is a value type or an immutable string.
            return this.MemberwiseClone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Each missing attribute falls back to 0, an empty string or false, so an older or
                // partial element still loads.
                this.Id = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId, 0);
                this.Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                this.Type = XmlUtility.GetAttributeAsString(reader, XmlAttributeType, string.Empty);
                this.RetainFor = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeRetainFor, 0);
                this.Location = XmlUtility.GetAttributeAsString(reader, XmlAttributeLocation, string.Empty);
                this.KeepMetadata = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeKeepMetadata, false);
                this.AltEvent = XmlUtility.GetAttributeAsString(reader, XmlAttributeAltEvent, string.Empty);
                this.AltSchedule = XmlUtility.GetAttributeAsString(reader, XmlAttributeAltSchedule, string.Empty);

                // Leaves the reader on the next sibling, which Options then checks for
                // FreezeOptions.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The ints and the bool go through XmlUtility for formatting; the strings are written
            // exactly as held.
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.Id);
            writer.WriteAttributeString(XmlAttributeName, this.Name);
            writer.WriteAttributeString(XmlAttributeType, this.Type);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRetainFor, this.RetainFor);
            writer.WriteAttributeString(XmlAttributeLocation, this.Location);
            XmlUtility.WriteAttributeString(writer, XmlAttributeKeepMetadata, this.KeepMetadata);
            writer.WriteAttributeString(XmlAttributeAltEvent, this.AltEvent);
            writer.WriteAttributeString(XmlAttributeAltSchedule, this.AltSchedule);
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementRSOptions other)
        {
            if (other == null) { return false; }

            // Every field takes part, so two schedules with the same Id but a different name are
            // unequal.
            if (this.Id != other.Id
                || !string.Equals(this.Name, other.Name)
                || !string.Equals(this.Type, other.Type)
                || this.RetainFor != other.RetainFor
                || !string.Equals(this.Location, other.Location)
                || this.KeepMetadata != other.KeepMetadata
                || !string.Equals(this.AltEvent, other.AltEvent)
                || !string.Equals(this.AltSchedule, other.AltSchedule))
            {
                return false;
            }

            return true;
        }
    }
}
