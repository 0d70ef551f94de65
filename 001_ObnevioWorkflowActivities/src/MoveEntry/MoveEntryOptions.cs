using System;
using System.Workflow.ComponentModel.Design;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <summary>
    /// <title Serializable="true">Move, Copy, or Create Shortcut in Repository ActionMoveEntry</title>
    /// <description>
    /// Specifies how the Move, Copy, or Create Shortcut in Repository activity should
    /// behave.
    /// </description>
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class MoveEntryOptions : ILfSerializable, IEquatable<MoveEntryOptions>
    {
        /// <summary>
        /// Element name used by the parameterless ReadXml and WriteXml overloads; the overloads
        /// taking a name let the same options be stored under another element such as MoveOptions.
        /// </summary>
        public const string XmlElementName = "Options";
        public const string XmlElementNameRouting = "MoveOptions";
        public const string XmlAttributeAction = "Action";
        public const string XmlAttributeSubject = "Subject";
        public const string XmlAttributeIndirection = "Indirection";
        public const string XmlAttributeFlags = "Flags";

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveEntryOptions"/> object.
        /// </summary>
        public MoveEntryOptions()
        {
        }

        private MoveEntryAction action;

        /// <summary>
        /// Gets or sets the action to take on the subject.
        /// </summary>
        public MoveEntryAction Action
        {
            get { return action; }
            set { action = value; }
        }

        private MoveActionSubject subject;

        /// <summary>
        /// Gets or sets the subject of the Move, Copy, or Create Shortcut in Repository action.
        /// </summary>
        public MoveActionSubject Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Stored as a byte, so the level ranges from 0 to 255 and a deserialized value above that
        /// is truncated by the cast in ReadXml.
        /// </summary>
        private byte indirectionLevel;

        /// <summary>
        /// Gets or sets the indirection level to apply to the subject in selecting an
        /// element to move/copy. This value is ignored if the <see cref="Subject"/> property
        /// is specified as <see cref="MoveActionSubject.This"/>.
        /// </summary>
        public byte IndirectionLevel
        {
            get { return indirectionLevel; }
            set { indirectionLevel = value; }
        }

        /// <summary>
        /// Never null by default, so Equals, WriteXml and Clone can use the path without a check
        /// unless a caller assigns null.
        /// </summary>
        private EntryPath path = new EntryPath();

        /// <summary>
        /// Gets or sets the destination to place the specified/selected element into.
        /// </summary>
        public EntryPath Destination
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// New options start with AutoRename set; clearing it must go through Flags or SetFlag.
        /// </summary>
        private MoveEntryOptionFlags flags = MoveEntryOptionFlags.AutoRename;

        /// <summary>
        /// Gets or sets the flags that affect the Move, Copy, or Create Shortcut in Repository action.
        /// </summary>
        public MoveEntryOptionFlags Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>
        /// Determines whether this instance is equal to the other specified
        /// </summary>
        /// <param name="other">Options to compare to.</param>
        public bool Equals(MoveEntryOptions other)
        {
            if (other == null)
                return false;

            // Equality covers every serialized member, so two options that round-trip through XML
            // compare equal.
            if (action != other.action ||
                subject != other.subject ||
                indirectionLevel != other.indirectionLevel ||
                flags != other.flags)
                return false;

            if (!path.Equals(other.path))
                return false;

            return true;
        }

        /// <summary>
        /// Determines if one flag is present in the current flags.
        /// </summary>
        /// <param name="flag">The option flag to evaluate.</param>
        /// <returns>True if the flag is present in the flags; false otherwise.</returns>
        public bool HasOption(MoveEntryOptionFlags flag)
        {
            // True only when every bit of the given flag is set; passing a combined value requires
            // all of its bits, and passing None always returns true.
            return (flags & flag) == flag;
        }

        public void SetFlag(MoveEntryOptionFlags flag, bool isSet)
        {
            if (isSet)
            {
                flags |= flag;
                return;
            }

            // Clears only the bits of the given flag and leaves the others unchanged.
            flags &= ~flag;
        }

        /// <summary>
        /// Deserializes the Move, Copy, or Create Shortcut in Repository options from an XML element.
        /// </summary>
        /// <param name="reader">The reader to read the XML from.</param>
        /// <param name="version">The version of the serialized data.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.ReadXml(reader, version, provider, XmlElementName);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider, string xmlElementName)
        {
            if (reader.Name == xmlElementName)
            {
                action = XmlUtility.GetAttributeAsEnum<MoveEntryAction>(reader, XmlAttributeAction);
                subject = XmlUtility.GetAttributeAsEnum<MoveActionSubject>(reader, XmlAttributeSubject);
                // The attribute is read as an Int32 and narrowed to a byte, so 300 would become
                // 44.
                indirectionLevel = (byte)XmlUtility.GetAttributeAsInt32(reader, XmlAttributeIndirection);
                flags = XmlUtility.GetAttributeAsEnum<MoveEntryOptionFlags>(reader, XmlAttributeFlags);

                // Moves past the start tag, which carries all scalar values as attributes, so the
                // destination path reads its own child element next.
                reader.Read(); // position the reader on the destination element

                path.ReadXml(reader, version, provider);

                // Consumes the end tag matching whichever element name was passed in.
                reader.ReadEndElement(); // </Options> or </MoveOptions>
            }
            else
            {
                // The error names the default element name even when another name was expected.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <summary>
        /// Serializes the Move, Copy, or Create Shortcut out to an XML element.
        /// </summary>
        /// <param name="writer">The writer to write the object to XML.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            this.WriteXml(writer, provider, XmlElementName);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider, string xmlElementName)
        {
            writer.WriteStartElement(xmlElementName);

            // The attribute order here mirrors the order ReadXml expects to find the values in;
            // the destination is written after them as a child element.
            XmlUtility.WriteAttributeString(writer, XmlAttributeAction, action);
            XmlUtility.WriteAttributeString(writer, XmlAttributeSubject, subject);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIndirection, indirectionLevel);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, flags);

            path.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a deep copy of the current <see cref="MoveEntryOptions"/> object.
        /// </summary>
        /// <returns>An identical <see cref="MoveEntryOptions"/> as a deep copy of the original object.</returns>
        public MoveEntryOptions Clone()
        {
            // MemberwiseClone copies the value fields; only the path is a reference, so it alone
            // is cloned to keep the copy independent.
            MoveEntryOptions options = (MoveEntryOptions)this.MemberwiseClone();
            options.path = path.Clone();
            return options;
        }
    }
}
