using System;
using System.Drawing.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Xml.Serialization;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary>Defines the options for the DeleteEntry activity.</summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DeleteEntryOptionsSummary]
    public class DeleteEntryOptions : ICloneable, ILfSerializable
    {
        #region Constants

        /// <summary>The XML element name.</summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// <para>The XML element name for the PurgeEntry option.</para>
        /// <para>When true, the document or folder (and all its descendants) in the repository will be deleted and purged.</para>
        /// </summary>
        public const string XmlElementPurge = "Purge";

        /// <summary>
        /// <para>The XML element name for the OnlyDeleteEmptyFolder option.</para>
        /// <para>When true, the task will not delete folders with children.</para>
        /// </summary>
        public const string XmlElementOnlyDeleteEmptyFolder = "OnlyDeleteEmptyFolder";

        #endregion Constants

        #region Member Fields

        /// <summary>
        /// Both options default to false, which means a plain delete that also removes folders with
        /// children.
        /// </summary>
        private bool purgeEntry;
        private bool emptyFoldersOnly;
        #endregion Member Fields

        /// <summary>Constructs an options object.</summary>
        public DeleteEntryOptions()
        { }

        /// <summary>
        /// <para>Gets or sets the value of PurgeEntry option.</para>
        /// <para>When true, the document or folder (and all its descendants) in the repository will be deleted and purged.</para>
        /// </summary>
        public bool PurgeEntry
        {
            get { return this.purgeEntry; }
            set { this.purgeEntry = value; }
        }

        /// <summary>
        /// <para>Gets or sets the value of EmptyFoldersOnly option.</para>
        /// <para>When true, the task will not delete folders with children.</para>
        /// </summary>
        public bool EmptyFoldersOnly
        {
            get { return this.emptyFoldersOnly; }
            set { this.emptyFoldersOnly = value; }
        }


        #region ILFSerialize Members
        /// <summary> Reads this instance from an XML reader.</summary>
        ///   <param name="reader">The XML reader.</param>
        ///   <param name="version">The version.</param>
        ///   <param name="provider">The service provider.</param>

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);

                // Each element is optional and is matched by name in a fixed order, Purge then
                // OnlyDeleteEmptyFolder. If the order is swapped, the second element is skipped
                // and keeps its current value.
                if (reader.Name == XmlElementPurge)
                {
                    this.purgeEntry = XmlUtility.ReadElementContentAsBoolean(reader, XmlElementPurge);
                }

                if (reader.Name == XmlElementOnlyDeleteEmptyFolder)
                {
                    this.emptyFoldersOnly = XmlUtility.ReadElementContentAsBoolean(reader, XmlElementOnlyDeleteEmptyFolder);
                }

                // Assumes no other child elements remain. An unknown element here makes
                // ReadEndElement throw.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <summary> Writes this instance to an XML writer.</summary>
        ///   <param name="writer">The XML writer.</param>
        ///   <param name="provider">The service provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The write order must match the order ReadXml expects.
            XmlUtility.WriteElementString(writer, XmlElementPurge, this.purgeEntry);
            XmlUtility.WriteElementString(writer, XmlElementOnlyDeleteEmptyFolder, this.emptyFoldersOnly);
            writer.WriteEndElement();
        }
        #endregion

        #region Clone Methods
        /// <summary>
        /// Clones the current DeleteEntryOptions
        /// </summary>
        /// <returns> A copy of DeleteEntryOptions</returns>
        public DeleteEntryOptions Clone()
        {
            // A shallow copy is a full copy here because the class holds only two bools.
            return (DeleteEntryOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
