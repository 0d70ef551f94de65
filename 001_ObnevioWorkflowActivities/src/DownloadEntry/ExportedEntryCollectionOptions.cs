using System;
using System.Xml;
using System.Security.Cryptography;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

using Obnevio.Workflow.Activities.DownloadEntry;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Download Entries export properties. 
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [ExportedEntryCollectionOptionsSummary]
    public class ExportedEntryCollectionOptions : ICloneable, ILfSerializable, IEquatable<ExportedEntryCollectionOptions>
    {
        /// <summary>
        /// The export option XML element name.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// All option fields in this class are value types, so the MemberwiseClone in Clone yields
        /// a copy that shares no state with the original.
        /// </summary>
        private bool useZipFile = false;

        /// <summary>
        /// Get or set use zip file option.
        /// </summary>
        public bool UseZipFile
        {
            get { return useZipFile; }
            set { useZipFile = value; }
        }

        private bool limitEntrySize = false;
        /// <summary>
        /// Get or set option of limit entry size.
        /// </summary>
        public bool LimitEntrySize
        {
            get { return limitEntrySize; }
            set { limitEntrySize = value; }
        }

        /// <summary>
        /// The default of 51200 matches the default entrySizeLimit in ExportedEntryOptions. Equals
        /// and the XML round trip compare and carry the raw number, with no range check.
        /// </summary>
        private int entrySizeLimit = 51200;
        /// <summary>
        /// Get or set entry size limit.
        /// </summary>
        public int EntrySizeLimit
        {
            get { return entrySizeLimit; }
            set { entrySizeLimit = value; }
        }

        private bool replaceBigEntriesWithShortcut = false;
        /// <summary>
        /// Get or set replace option.
        /// </summary>
        public bool ReplaceBigEntriesWithShortcut
        {
            get { return replaceBigEntriesWithShortcut; }
            set { replaceBigEntriesWithShortcut = value; }
        }

        /// <summary>
        /// The field name differs from the property name NotifyForEntriesFiles. The XML element
        /// name follows the property, not the field.
        /// </summary>
        private bool notifyForBigEntries = true;
        /// <summary>
        /// Get or set notify option.
        /// </summary>
        public bool NotifyForEntriesFiles
        {
            get { return notifyForBigEntries; }
            set { notifyForBigEntries = value; }
        }

        private bool notifyForNoContentEntries = true;
        /// <summary>
        /// Get or set notify option.
        /// </summary>
        public bool NotifyForNoContentEntries
        {
            get { return notifyForNoContentEntries; }
            set { notifyForNoContentEntries = value; }
        }

        /// <summary>
        /// This field has no initializer, so it defaults to false. ReadXml uses the same false as
        /// its fallback.
        /// </summary>
        private bool attachShortcutForNoContentEntries;
        /// <summary>
        /// Gets a value indicating whether to attach shortcut for no content entries.
        /// </summary>
        public bool AttachShortcutForNoContentEntries
        {
            get { return attachShortcutForNoContentEntries; }
            set { attachShortcutForNoContentEntries = value; }
        }

        /// <summary>
        /// Creates a deep-copy clone of this options.
        /// </summary>
        /// <returns>A copy of the export properties.</returns>
        public ExportedEntryCollectionOptions Clone()
        {
            // The shallow copy is enough here because every field is a bool or an int.
            return (ExportedEntryCollectionOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Determines whether the specified ExportedEntryCollectionOptions is equal to the current ExportedEntryCollectionOptions.
        /// </summary>
        /// <param name="other">The ExportedEntryCollectionOptions to compare with the current ExportedEntryCollectionOptions.</param>
        /// <returns>True if the specified ExportedEntryCollectionOptions is equal to the current ExportedEntryCollectionOptions; false otherwise.</returns>
        public bool Equals(ExportedEntryCollectionOptions other)
        {
            // Equals compares every field, so adding an option field means adding it here, in
            // ReadXml and in WriteXml.
            if (other == null)
            {
                return false;
            }

            if (useZipFile != other.useZipFile ||
                limitEntrySize != other.limitEntrySize ||
                entrySizeLimit != other.entrySizeLimit)
            {
                return false;
            }

            if (replaceBigEntriesWithShortcut !=
                other.replaceBigEntriesWithShortcut ||
                notifyForBigEntries !=
                other.notifyForBigEntries)
            {
                return false;
            }

            if (notifyForNoContentEntries !=
                other.notifyForNoContentEntries ||
                attachShortcutForNoContentEntries !=
                other.attachShortcutForNoContentEntries)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a deep-copy clone of this options. This is an explicit implementation, and is the same as calling the Clone method.
        /// </summary>
        /// <returns>A copy of the options.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Anything other than an "Options" element, in any letter case, is ignored and leaves
            // the reader and fields untouched.
            if (String.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                // Moves past the start tag. The child elements after it are read by position, not
                // by name, so their order must match WriteXml exactly.
                reader.Read();
                // The second argument is the fallback passed to XmlUtility. The fallbacks mirror
                // the field initializers: true for the two notify options, false for the rest.
                useZipFile = XmlUtility.ReadElementContentAsBoolean(reader, false);
                limitEntrySize = XmlUtility.ReadElementContentAsBoolean(reader, false);
                // Unlike its neighbours this read has no fallback, so a missing or non-numeric
                // EntrySizeLimit element throws instead of defaulting.
                entrySizeLimit = reader.ReadElementContentAsInt();
                replaceBigEntriesWithShortcut = XmlUtility.ReadElementContentAsBoolean(reader, false);
                notifyForBigEntries = XmlUtility.ReadElementContentAsBoolean(reader, true);
                notifyForNoContentEntries = XmlUtility.ReadElementContentAsBoolean(reader, true);
                attachShortcutForNoContentEntries = XmlUtility.ReadElementContentAsBoolean(reader, false);
                // Consumes the closing "Options" tag, leaving the reader on whatever follows the
                // options block.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The element order written here is the order ReadXml expects. Reordering or inserting
            // an element breaks reading of data written before the change.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteElementString(writer, "UseZipFile", useZipFile);
            XmlUtility.WriteElementString(writer, "LimitEntrySize", limitEntrySize);
            XmlUtility.WriteElementString(writer, "EntrySizeLimit", entrySizeLimit);
            XmlUtility.WriteElementString(writer, "ReplaceBigEntriesWithShortcut", replaceBigEntriesWithShortcut);
            // The element is named after the property NotifyForEntriesFiles, not the field, and
            // existing XML depends on that name.
            XmlUtility.WriteElementString(writer, "NotifyForEntriesFiles", notifyForBigEntries);
            XmlUtility.WriteElementString(writer, "NotifyForNoContentEntries", notifyForNoContentEntries);
            XmlUtility.WriteElementString(writer, "AttachShortcutForNoContentEntries", attachShortcutForNoContentEntries);
            writer.WriteEndElement();
        }

        #endregion
    }
}
