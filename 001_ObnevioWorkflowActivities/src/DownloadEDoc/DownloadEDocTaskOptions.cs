/*
 * Carries the inputs of the download task: the connection profile, the entry, and the directory
 * that receives the file, and it names DonwloadEDocTaskModule as the module that runs them.
 * WriteXml and ReadXml share one layout: a DownloadEDocTaskOptions element whose FileDirectory
 * attribute precedes the nested profile and entry elements, in that order.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System.Xml;

namespace Obnevio.Workflow.Activities.DownloadEDoc
{
    /// <summary>
    ///Downloed eDocuments task options.
    /// </summary>
    public sealed class DownloadEDocTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "DownloadEDocTaskOptions";
        public const string XmlAttributeFileDirectory = "FileDirectory";


        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();

        /// <summary>
        /// Null until set; DownloadEDocActivity fills it with the full name of its workflow
        /// directory.
        /// </summary>
        private string fileDirectory;

        /// <summary>
        /// Gets or sets the value for file directory.
        /// </summary>
        public string FileDirectory
        {
            get { return fileDirectory; }
            set { fileDirectory = value; }
        }

        /// <summary>Gets or sets the profile.</summary>
        public ObnevioTaskProfile Profile
        {
            get
            {
                return this.profile;
            }
            set
            {
                this.profile = value;
            }
        }

        /// <summary>Gets or sets the entry whose electronic document is downloaded.</summary>
        public ObnevioTaskEntry Entry
        {
            get
            {
                return this.entry;
            }
            set
            {
                this.entry = value;
            }
        }

        /// <summary>
        /// Returns the corresponding task module. (<see cref="DonwloadEDocTaskModule"/>)
        /// </summary>
        public Type GetModule()
        {
            return typeof(DonwloadEDocTaskModule);
        }

        #region ITaskOptionsSerialize Members

        /// <summary>Gets element name for serialization.</summary>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        /// <summary>Writes to Xml.</summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            {
                // The attribute has to be written while the start tag is still open, before any
                // child element.
                writer.WriteAttributeString(XmlAttributeFileDirectory, this.fileDirectory);

                this.Profile.WriteXml(writer, provider);
                this.Entry.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads from Xml.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is not on this element, nothing is read and the reader is left where
            // it is.
            if (reader.Name == XmlElementName)
            {
                // The attribute is read while the reader is still on the start element, before
                // Read moves it onto the first child.
                this.fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
                reader.Read();

                // Profile, then Entry: this order has to match WriteXml, because each ReadXml call
                // consumes its own element in turn.
                Profile.ReadXml(reader, null, provider);
                Entry.ReadXml(reader, null, provider);

                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
