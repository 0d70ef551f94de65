using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for RM Freeze Removing.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementRemoveFreezeOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementRemoveFreezeOptions>
    {
        private const string XmlElementName = "RemoveFreezeOptions";
        private const string DeleteAllXmlAttributeName = "DeleteAll";
        private const string ReasonXmlAttributeName = "Reason";

        /// <summary>
        /// Gets or sets whether to delete all Freezes or not.
        /// </summary>
        /// <value>True to delete all Freezes else false.</value>
        public bool DeleteAll { get; set; }

        /// <summary>
        /// Gets or sets Freeze Reason.
        /// </summary>
        /// <value>The Freeze Reason.</value>
        public string Reason { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="RecordsManagementRemoveFreezeOptions"/>.
        /// </summary>
        public RecordsManagementRemoveFreezeOptions()
        {
            // Defaults to false so that a freshly created option never removes every freeze.
            this.DeleteAll = false;
            this.Reason = string.Empty;
        }

        /// <inheritdoc />
        public object Clone()
        {
            // Shallow copy is enough because the fields are a bool and an immutable string.
            return this.MemberwiseClone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // An absent DeleteAll attribute reads as false, the same as the constructor
                // default.
                DeleteAll = XmlUtility.GetAttributeAsBoolean(reader, DeleteAllXmlAttributeName, false);
                Reason = XmlUtility.GetAttributeAsString(reader, ReasonXmlAttributeName, "");
                // Leaves the reader on the FreezeOptions end tag for the parent to consume.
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
            XmlUtility.WriteAttributeString(writer, DeleteAllXmlAttributeName, this.DeleteAll);
            writer.WriteAttributeString(ReasonXmlAttributeName, this.Reason);
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementRemoveFreezeOptions other)
        {
            if (other == null) { return false; }

            // Reason is compared even when DeleteAll is true, so two options differing only in
            // reason are unequal.
            if (this.DeleteAll != other.DeleteAll
                || !string.Equals(this.Reason, other.Reason))
            {
                return false;
            }

            return true;
        }
    }
}
