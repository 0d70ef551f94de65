/*
 * Groups the add-freeze and remove-freeze option objects under one FreezeOptions element so a
 * single RecordsManagementOptions can carry both. The constructor creates both children. Clone,
 * Equals, ReadXml and WriteXml all delegate to them without null checks, so both must stay
 * non-null. Reading and writing visit the children in the same fixed order: add first, then
 * remove.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for Records Management Freeze Options.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementFreezeOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementFreezeOptions>
    {
        /// <summary>
        /// Xml Element Name.
        /// </summary>
        public const string XmlElementName = "FreezeOptions";

        /// <summary>
        /// Gets or sets Add Freeze Options.
        /// </summary>
        /// <value>The Add Freeze Options.</value>
        public RecordsManagementAddFreezeOptions AddFreezeOptions { get; set; }

        /// <summary>
        /// Gets or sets Remove Freeze Options.
        /// </summary>
        /// <value>The Remove Freeze Options.</value>
        public RecordsManagementRemoveFreezeOptions RemoveFreezeOptions { get; set; }

        /// <summary>
        /// Create a new instance of <see cref="RecordsManagementFreezeOptions"/>.
        /// </summary>
        public RecordsManagementFreezeOptions()
        {
            AddFreezeOptions = new RecordsManagementAddFreezeOptions();
            RemoveFreezeOptions = new RecordsManagementRemoveFreezeOptions();
        }

        /// <inheritdoc />
        public object Clone()
        {
            // Each child is cloned through its own Clone, so the copy shares no option objects
            // with this instance; the defaults made by the constructor call are replaced at once
            // by the initializer.
            RecordsManagementFreezeOptions rmFreezeOptions = new RecordsManagementFreezeOptions()
            {
                AddFreezeOptions = this.AddFreezeOptions.Clone() as RecordsManagementAddFreezeOptions,
                RemoveFreezeOptions = this.RemoveFreezeOptions.Clone() as RecordsManagementRemoveFreezeOptions
            };

            return rmFreezeOptions;
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementFreezeOptions other)
        {
            if (other == null) { return false; }

            // Equality is decided entirely by the two children, each comparing its own fields.
            if (!this.AddFreezeOptions.Equals(other.AddFreezeOptions)
                || !this.RemoveFreezeOptions.Equals(other.RemoveFreezeOptions))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Read steps from the FreezeOptions start tag onto its first child. The children
                // are then read in the order WriteXml emits them, and an element in the wrong
                // place reaches ThrowUnexpectedElementError in the child that expected its own
                // name.
                reader.Read();
                this.AddFreezeOptions.ReadXml(reader, version, provider);
                this.RemoveFreezeOptions.ReadXml(reader, version, provider);
                // Consumes the closing FreezeOptions tag, leaving the reader on whatever follows
                // for the parent to read.
                reader.ReadEndElement();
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
            this.AddFreezeOptions.WriteXml(writer, provider);
            this.RemoveFreezeOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
