/*
 * Records a file placed in the workflow file system together with details of where it came from,
 * and moves such records in and out of XML. A bookmark is one element whose attributes hold the
 * metadata and whose text holds the workflow path. The collection wraps bookmarks in a parent
 * element and delegates to each one. OpenRead reaches the stored content through WFFileInfo on
 * WorkflowPath. Equality is by value over every field, and the collection compares element by
 * element in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A workflow file together with what is known of its source: its name, extension, MIME type,
    /// length and where it came from (id, name, type, path and parent of the source).
    /// </summary>
    [Serializable]
    public class FileBookmark : WorkflowFileData, IEquatable<FileBookmark>
    {
        /// <summary>
        /// new hides the base type's constant, so this class writes and expects its own element
        /// name.
        /// </summary>
        public new const string XmlElementName = "FileBookmark";

        public string FileName { get; set; }

        public string Extension { get; set; }

        public string MimeType { get; set; }

        public long FileLength { get; set; }

        public string SourceId { get; set; }

        public string SourceName { get; set; }

        public string SourceType { get; set; }

        public string SourcePath { get; set; }

        public string SourceParent { get; set; }

        /// <summary>The file name with its extension.</summary>
        public string FullName
        {
            // No dot is inserted, so Extension must carry its own: "report" and ".pdf" give
            // "report.pdf". Null parts count as empty.
            get { return (this.FileName ?? string.Empty) + (this.Extension ?? string.Empty); }
        }

        public Stream OpenRead()
        {
            // Opens the stored copy at WorkflowPath, not the source, with read sharing. The caller
            // disposes the stream.
            return new WFFileInfo(this.WorkflowPath).OpenRead();
        }

        public new FileBookmark Clone()
        {
            // A shallow copy, but every field shown is a string or a value, so the copy shares
            // nothing mutable. Because this is new rather than override, a call through a
            // WorkflowFileData reference runs the base Clone.
            return (FileBookmark)this.MemberwiseClone();
        }

        public override void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "Flags", (long)this.Flags);
            // XmlWriter rejects attributes after content, so every attribute is written before the
            // text. Null strings are written as empty attributes.
            writer.WriteAttributeString("FileName", this.FileName ?? string.Empty);
            writer.WriteAttributeString("Extension", this.Extension ?? string.Empty);
            writer.WriteAttributeString("MimeType", this.MimeType ?? string.Empty);
            XmlUtility.WriteAttributeString(writer, "FileLength", this.FileLength);
            writer.WriteAttributeString("SourceId", this.SourceId ?? string.Empty);
            writer.WriteAttributeString("SourceName", this.SourceName ?? string.Empty);
            writer.WriteAttributeString("SourceType", this.SourceType ?? string.Empty);
            writer.WriteAttributeString("SourcePath", this.SourcePath ?? string.Empty);
            writer.WriteAttributeString("SourceParent", this.SourceParent ?? string.Empty);
            writer.WriteString(this.WorkflowPath ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>Reads the element the reader is on, if it is this one, and moves past it.</summary>
        public override void ReadXml(XmlReader reader, IServiceProvider provider)
        {
            // On a different element, the reader is left where it was and no field changes.
            if (reader.Name != XmlElementName)
                return;
            this.Flags = (WorkflowFileFlags)XmlUtility.GetAttributeAsInt64(reader, "Flags", 0);
            this.FileName = XmlUtility.GetAttributeAsString(reader, "FileName", string.Empty);
            this.Extension = XmlUtility.GetAttributeAsString(reader, "Extension", string.Empty);
            this.MimeType = XmlUtility.GetAttributeAsString(reader, "MimeType", string.Empty);
            this.FileLength = XmlUtility.GetAttributeAsInt64(reader, "FileLength", 0);
            this.SourceId = XmlUtility.GetAttributeAsString(reader, "SourceId", string.Empty);
            this.SourceName = XmlUtility.GetAttributeAsString(reader, "SourceName", string.Empty);
            this.SourceType = XmlUtility.GetAttributeAsString(reader, "SourceType", string.Empty);
            this.SourcePath = XmlUtility.GetAttributeAsString(reader, "SourcePath", string.Empty);
            this.SourceParent = XmlUtility.GetAttributeAsString(reader, "SourceParent", string.Empty);
            // This read must come last. It reads the text content, moves the reader past the end
            // tag, and throws if the element holds child elements.
            this.WorkflowPath = reader.ReadElementContentAsString();
        }

        public bool Equals(FileBookmark other)
        {
            // string.Equals is ordinal and treats two nulls as equal, but a null field does not
            // equal an empty one.
            return other != null && this.Flags == other.Flags && this.FileLength == other.FileLength
                && string.Equals(this.WorkflowPath, other.WorkflowPath) && string.Equals(this.FileName, other.FileName)
                && string.Equals(this.Extension, other.Extension) && string.Equals(this.MimeType, other.MimeType)
                && string.Equals(this.SourceId, other.SourceId) && string.Equals(this.SourceName, other.SourceName)
                && string.Equals(this.SourceType, other.SourceType) && string.Equals(this.SourcePath, other.SourcePath)
                && string.Equals(this.SourceParent, other.SourceParent);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FileBookmark);
        }

        public override int GetHashCode()
        {
            // Built only from WorkflowPath and FileLength, both of which Equals compares, so equal
            // bookmarks always hash alike.
            return (this.WorkflowPath ?? string.Empty).GetHashCode() ^ this.FileLength.GetHashCode();
        }
    }

    /// <summary>Files with their sources, kept in order.</summary>
    [Serializable]
    public class FileBookmarkCollection : List<FileBookmark>, ILfSerializable
    {
        public const string XmlElementName = "FileBookmarkCollection";

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Clears first so that reading replaces the list instead of appending to it.
            this.Clear();
            this.AddRange(XmlUtility.ReadList<FileBookmark>(reader, XmlElementName, version, provider));
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            foreach (FileBookmark file in this)
                file.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public FileBookmarkCollection Clone()
        {
            FileBookmarkCollection copy = new FileBookmarkCollection();
            // Each bookmark is cloned and null entries are kept as null, so editing a copy's items
            // leaves the original untouched.
            foreach (FileBookmark file in this)
                copy.Add(file == null ? null : file.Clone());
            return copy;
        }

        public override bool Equals(object obj)
        {
            FileBookmarkCollection other = obj as FileBookmarkCollection;
            if (other == null || other.Count != this.Count)
                return false;
            for (int i = 0; i < this.Count; i++)
            {
                // object.Equals treats two nulls as equal and otherwise calls FileBookmark.Equals.
                // Order matters: [A, B] is not equal to [B, A].
                if (!object.Equals(this[i], other[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Equal collections have equal counts, so this agrees with Equals. The value changes
            // as items are added or removed.
            return this.Count;
        }
    }
}
