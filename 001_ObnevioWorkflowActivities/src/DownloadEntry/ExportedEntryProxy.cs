/*
 * Holds one entry to export: an optional binding to another activity's property, export options,
 * an attachment type, a display label and an entry type. Equals, Clone and the XML pair work on
 * these fields. ReadXml must start with the reader on the ExportedEntryProxy start element. It
 * reads children by position, in the same order WriteXml writes them: an optional Entry, then the
 * options, DisplayName and Type.
 */
using System;
using System.Xml;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Interactions with this entry model.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializableAttribute()]
    [Obnevio.ComponentModel.MemberwiseSerializableAttribute()]
    public class ExportedEntryProxy : System.ICloneable, Obnevio.Serialization.ILfSerializable, IEquatable<ExportedEntryProxy>
    {
        #region Constants

        /// <summary>
        /// WriteXml writes this name. ReadXml compares it with the current element name, ignoring
        /// case.
        /// </summary>
        public const string XmlElementName = "ExportedEntryProxy";

        #endregion

        #region Properties

        Obnevio.Workflow.ComponentModel.ActivityBindingProxy entry;

        /// <summary>
        /// Specify the entry model.
        /// </summary>
        public Obnevio.Workflow.ComponentModel.ActivityBindingProxy Entry
        {
            get
            {
                return entry;
            }
            set
            {
                entry = value;
            }
        }

        /// <summary>
        /// Starts as a new instance, so it is non-null unless the setter assigns null. Equals,
        /// ReadXml and WriteXml call it without a null check, while Clone allows null.
        /// </summary>
        ExportedEntryOptions options = new ExportedEntryOptions();

        /// <summary>
        /// Specify the options when exporting the entry.
        /// </summary>
        public ExportedEntryOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
            }
        }

        Obnevio.Workflow.ComponentModel.AttachmentType typeOfAttachment;

        /// <summary>
        /// The attachment type of the exported entry.
        /// </summary>
        public Obnevio.Workflow.ComponentModel.AttachmentType TypeOfAttachment
        {
            get
            {
                return typeOfAttachment;
            }
            set
            {
                typeOfAttachment = value;
            }
        }

        /// <summary>
        /// Gets whether the DisplayName property has been set to a non-null
        /// and non-empty string via the <see cref="DisplayName" /> property.
        /// </summary>
        public bool DisplayNameHasBeenSet
        {
            get
            {
                // Checks only the raw field, so a whitespace-only label counts as set.
                return !String.IsNullOrEmpty(this.displayName);
            }
        }

        string displayName;

        /// <summary>
        /// The name with which you can label the entry to export.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this.DisplayNameHasBeenSet)
                {
                    return displayName;
                }
                else if (entry != null)
                {
                    // With BoundActivity "{0:Counters}" and BoundProperty
                    // "$namespaceExistingCount$", this gives "{0:Counters}
                    // ($namespaceExistingCount$)". The braces are part of the argument, not the
                    // format string, so they are not parsed.
                    return String.Format("{0} ({1})", this.entry.BoundActivity, this.entry.BoundProperty);
                }
                else
                {
                    // This is the fallback when there is neither a label nor a binding.
                    return CommonWorkflowStrings.StartingEntry;
                }
            }
            set
            {
                displayName = value;
            }
        }

        LFEntryType type = (LFEntryType)(-2);

        /// <summary>
        /// The entry type.
        /// </summary>
        public LFEntryType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Compares the raw displayName field, not the derived DisplayName. A null label and an
        /// empty label therefore compare unequal. TypeOfAttachment is not part of the comparison.
        /// </summary>
        public bool Equals(ExportedEntryProxy other)
        {
            if (other == null)
                return false;

            if (Obnevio.Workflow.ComponentModel.ActivityBindingProxy.Equals(this.Entry, other.Entry) == false)
                return false;

            if (string.Equals(this.displayName, other.displayName) == false)
                return false;

            if (this.Type != other.Type)
                return false;

            if (this.options.Equals(other.options) == false)
                return false;

            return true;
        }

        #endregion Public Methods

        #region ICloneable Members

        public ExportedEntryProxy Clone()
        {
            // MemberwiseClone copies the value fields and the string reference. The next two lines
            // replace the shared entry and options with copies of their own.
            ExportedEntryProxy clone = (ExportedEntryProxy)base.MemberwiseClone();
            clone.entry = entry != null ? entry.Clone() : null;
            clone.options = options != null ? options.Clone() : null;
            return clone;
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion ICloneable Members

        #region SerializableObject Members

        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                // The attribute must be read while the reader is still on the start element. If it
                // is missing, the value is AttachmentType.Entry.
                this.typeOfAttachment = XmlUtility.GetAttributeAsEnum<Obnevio.Workflow.ComponentModel.AttachmentType>(reader, "AttachmentType", Obnevio.Workflow.ComponentModel.AttachmentType.Entry);
                reader.Read();

                // Read example: <Entry>{0:Counters}( namespaceExistingCount )</Entry>
                if (string.Equals(reader.Name, "Entry", StringComparison.OrdinalIgnoreCase))
                {
                    // Reads the Entry element <Entry>
                    this.entry = new Obnevio.Workflow.ComponentModel.ActivityBindingProxy();
                    // Moves from the Entry start tag onto BoundActivity. The two reads below
                    // expect BoundActivity and then BoundProperty, in that order.
                    reader.Read();

                    // BoundActivity example: {0:Counters}
                    entry.BoundActivity = reader.ReadElementContentAsString();
                    // BoundProperty example: $namespaceExistingCount$
                    entry.BoundProperty = reader.ReadElementContentAsString();

                    // Reads the final Entry element </Entry>
                    reader.ReadEndElement();
                }

                // Options come next whether or not an Entry element was present.
                options.ReadXml(reader, version, provider);
                // Reads the DisplayName element by position, not by name. An empty element yields
                // an empty string, which DisplayNameHasBeenSet treats as unset.
                this.displayName = reader.ReadElementContentAsString();
                this.type = XmlUtility.ReadElementContentAsEnum<LFEntryType>(reader);
                // Consumes the closing ExportedEntryProxy tag, so a caller looping over siblings
                // ends up on the next element.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Written before any child element, because attributes belong to the start tag.
            XmlUtility.WriteAttributeString(writer, "AttachmentType", this.TypeOfAttachment);

            // With no binding, no Entry element is written. ReadXml then skips its Entry branch,
            // and entry stays null on a new instance.
            if (entry != null)
            {
                writer.WriteStartElement("Entry");
                writer.WriteElementString("BoundActivity", entry.BoundActivity);
                writer.WriteElementString("BoundProperty", entry.BoundProperty);
                writer.WriteEndElement();
            }

            options.WriteXml(writer, provider);
            // A null label is written as an empty element and comes back as an empty string.
            writer.WriteElementString("DisplayName", displayName);
            XmlUtility.WriteElementString(writer, "Type", this.Type);
            writer.WriteEndElement();
        }
        #endregion
    }
}
