/*
 * Serializable settings of the export designer: the export file path, the entries with their
 * export flags, and the briefcase cipher. Clone copies the object member by member and then
 * replaces the path and entry collection with their own clones. ReadXml and WriteXml use a single
 * element that carries the cipher as an attribute and holds the path followed by the entries, and
 * both sides must keep that order.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases
{
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Serializable()]
    public class ExportBriefcaseOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "ExportBriefcaseOptions";
        public const string XmlAttributeCipher = "Cipher";

        /// <summary>
        /// Starts with a path object that has no path text instead of null, so ReadXml can fill it
        /// in place and callers can read WorkflowPath without a null check.
        /// </summary>
        WorkflowFileData exportPath = new WorkflowFileData(null, WorkflowFileFlags.None);
        EntryExportCollection entries = new EntryExportCollection();
        string cipher;

        /// <summary>
        /// The entries this task will export
        /// </summary>
        public EntryExportCollection Entries
        {
            get { return entries; }
            set { entries = value; }
        }

        public WorkflowFileData ExportPath
        {
            get { return exportPath; }
            set { exportPath = value; }
        }

        public string BriefcaseCipher
        {
            get { return cipher; }
            set { cipher = value; }
        }

        #region ICloneable Members

        public ExportBriefcaseOptions Clone()
        {
            // MemberwiseClone shares the cipher string, which is immutable; the path and entries
            // are cloned again so that edits to the copy do not reach this instance.
            ExportBriefcaseOptions newOptions = (ExportBriefcaseOptions)this.MemberwiseClone();
            newOptions.ExportPath = this.ExportPath.Clone();
            newOptions.entries = this.entries.Clone();
            return newOptions;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The attribute is read before ReadStartElement, because once the reader moves
                // past the start tag its attributes can no longer be read.
                cipher = reader.GetAttribute(XmlAttributeCipher);
                reader.ReadStartElement(XmlElementName);
                // The path and entries are read into the existing objects, in the same order
                // WriteXml writes them.
                exportPath.ReadXml(reader, version, provider);
                entries.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                // Any other element name makes the read fail instead of silently leaving the
                // defaults in place.
                XmlUtility.ThrowUnexpectedElementError(reader, ExportBriefcaseOptions.XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ExportBriefcaseOptions.XmlElementName);
            writer.WriteAttributeString(XmlAttributeCipher, cipher);
            exportPath.WriteXml(writer, provider);
            entries.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
