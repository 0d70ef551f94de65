/*
 * Carries the reason and due date for adding a freeze, both kept as strings that start empty, and
 * maps them to and from a single element that holds only attributes.
 * RecordsManagementFreezeOptions owns one instance and reads and writes it before the
 * remove-freeze options. It also clones and compares it as part of its own Clone and Equals.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for RM Freeze Entry Adding.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementAddFreezeOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementAddFreezeOptions>
    {
        private const string XmlElementName = "AddFreezeOptions";
        private const string ReasonXmlAttributeName = "Reason";
        private const string DueDateXmlAttributeName = "DueDate";

        /// <summary>
        /// Gets or sets Freeze Reason.
        /// </summary>
        /// <value>The Freeze Reason.</value>
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets Freeze Due Date.
        /// </summary>
        /// <value>The Freeze Due Date.</value>
        public string DueDate { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="RecordsManagementAddFreezeOptions"/>.
        /// </summary>
        public RecordsManagementAddFreezeOptions()
        {
            Reason = string.Empty;
            DueDate = string.Empty;
        }
        /// <inheritdoc />
        public object Clone()
        {
            // Both members are strings, which cannot be changed in place, so a memberwise copy is
            // already independent of the original.
            return this.MemberwiseClone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Attributes are read while the reader still sits on this start tag, and only then is
            // the element consumed, so the caller can go on to the next sibling. Any other element
            // name goes to ThrowUnexpectedElementError instead of being read.
            if (reader.Name == XmlElementName)
            {
                this.Reason = XmlUtility.GetAttributeAsString(reader, ReasonXmlAttributeName, "");
                this.DueDate = XmlUtility.GetAttributeAsString(reader, DueDateXmlAttributeName, "");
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
            writer.WriteAttributeString(ReasonXmlAttributeName, this.Reason);
            writer.WriteAttributeString(DueDateXmlAttributeName, this.DueDate);
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementAddFreezeOptions other)
        {
            if (other == null) { return false; }

            // The static string.Equals compares ordinally and case-sensitively and treats two
            // nulls as equal, so a null Reason matches only another null.
            if (!string.Equals(this.Reason, other.Reason)
                || !string.Equals(this.DueDate, other.DueDate))
            {
                return false;
            }

            return true;
        }
    }
}
