using System;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <title>Move, Copy, or Create Shortcut in Repository Task Result</title>
    /// <summary>
    /// Represents the results of the Move, Copy, or Create Shortcut in Repository task.
    /// </summary>
    [Serializable]
    public class MoveEntryTaskResult : ILfSerializable
    {
        /// <summary>
        /// The result is written as an attribute for the folder flag, followed by the output entry
        /// and then the parent entry as child elements.
        /// </summary>
        public const string XmlElementName = "MoveEntryTaskResult";
        public const string XmlAttributeCreatedNewFolder = "CreatedNewFolder";

        private ObnevioTaskEntry ouputEntry = new ObnevioTaskEntry();
        private ObnevioTaskEntry parentEntry = new ObnevioTaskEntry();
        private bool createdNewFolder = false;

        /// <summary>
        /// Gets or sets the resulting entry.
        /// </summary>
        public ObnevioTaskEntry OutputEntry
        {
            get { return this.ouputEntry; }
            set { this.ouputEntry = value; }
        }

        /// <summary>
        /// Gets or sets the destination folder.
        /// </summary>
        public ObnevioTaskEntry ParentEntry
        {
            get { return this.parentEntry; }
            set { this.parentEntry = value; }
        }

        /// <summary>
        /// Gets or sets whether a new destination folder was created.
        /// </summary>
        public bool CreatedNew
        {
            get { return this.createdNewFolder; }
            set { this.createdNewFolder = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A missing attribute is read as false.
                this.createdNewFolder = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCreatedNewFolder, false);

                reader.Read();
                this.OutputEntry.ReadXml(reader, version, provider);
                this.ParentEntry.ReadXml(reader, version, provider);

                // The children must appear in the order written: the output entry first, then the
                // parent folder.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, MoveEntryTaskResult.XmlAttributeCreatedNewFolder, this.createdNewFolder);
            this.OutputEntry.WriteXml(writer, provider);
            this.ParentEntry.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
