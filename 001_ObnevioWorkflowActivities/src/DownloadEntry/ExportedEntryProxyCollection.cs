/*
 * Holds the entries an activity exports, together with collection-level options, and supports
 * equality, deep cloning and XML round-tripping. The XML is an Attachments element that wraps an
 * ExportedEntries element, which holds each ExportedEntryProxy, followed by the options. ReadXml
 * clears the list and refills it by handing each child to ExportedEntryProxy.ReadXml. It keeps
 * going until the reader lands on the ExportedEntries end tag.
 */
using Obnevio.Collections;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Interactions with this entry model.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.MemberwiseSerializableAttribute()]
    public class ExportedEntryProxyCollection : System.ICloneable, Obnevio.Serialization.ILfSerializable, IEquatable<ExportedEntryProxyCollection>
    {
        #region Constants

        public const string XmlElementName = "Attachments";

        #endregion

        #region Properties

        /// <summary>
        /// Starts empty. ReadXml and WriteXml use it without a null check, while Clone keeps a null
        /// list as null.
        /// </summary>
        List<ExportedEntryProxy> exportedEntries = new List<ExportedEntryProxy>();
        public List<ExportedEntryProxy> ExportedEntries
        {
            get
            {
                return exportedEntries;
            }
            set
            {
                exportedEntries = value;
            }
        }

        ExportedEntryCollectionOptions options = new ExportedEntryCollectionOptions();

        public ExportedEntryCollectionOptions Options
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

        #endregion Properties

        #region Public Methods

        public bool Equals(ExportedEntryProxyCollection other)
        {
            if (other == null)
                return false;

            // Options are compared before the lists.
            if (options.Equals(other.Options) == false)
                return false;

            if (!ExtensionMethods.HasSameContents(exportedEntries, other.exportedEntries, true))
                return false;

            return true;
        }

        #endregion Public Methods

        #region ICloneable Members

        public ExportedEntryProxyCollection Clone()
        {
            // Shallow copy first. Options and the list are then replaced, so the clone does not
            // share them with the original.
            ExportedEntryProxyCollection clone = (ExportedEntryProxyCollection)base.MemberwiseClone();
            clone.options = options != null ? options.Clone() : null;
            if (exportedEntries != null)
            {
                clone.exportedEntries = new List<ExportedEntryProxy>();
                foreach (ExportedEntryProxy entry in exportedEntries)
                {
                    // Each entry is cloned too, so edits to a cloned entry do not reach the
                    // original. A null element in the list would throw here.
                    clone.exportedEntries.Add(entry.Clone());
                }
            }
            else
                clone.exportedEntries = null;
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
                reader.Read();
                // Cleared before reading so that reading twice into the same instance does not
                // keep stale entries. This happens even when no ExportedEntries element follows.
                exportedEntries.Clear();
                // Reads the Attachment elements
                if (string.Equals(reader.Name, "ExportedEntries", StringComparison.OrdinalIgnoreCase))
                {
                    // Captured before Read, because Read moves the reader off the element.
                    // WriteXml writes an empty list as a self-closing ExportedEntries element,
                    // which this check skips.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Runs at least once. Each proxy's ReadXml consumes its own end tag, which
                        // leaves the reader on the next proxy or on the ExportedEntries end tag
                        // that stops the loop.
                        do
                        {
                            ExportedEntryProxy attachment = new ExportedEntryProxy();
                            attachment.ReadXml(reader, version, provider);
                            exportedEntries.Add(attachment);
                        }
                        while (!string.Equals(reader.Name, "ExportedEntries", StringComparison.OrdinalIgnoreCase));
                        // Consumes the ExportedEntries end tag so the options come next.
                        reader.ReadEndElement();
                    }
                }

                // Reads the options for this list of attachment
                options.ReadXml(reader, version, provider);
                // Consumes the closing Attachments tag.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Always written, even for an empty list, so ReadXml finds the element it checks for.
            writer.WriteStartElement("ExportedEntries");
            foreach (ExportedEntryProxy exportedEntry in exportedEntries)
            {
                exportedEntry.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
