/*
 * Carries the outcome of a briefcase import: the warning count, the log file name, whether the
 * destination folder was created, and that folder as an ObnevioTaskEntry. It is serialized as one
 * element with the scalar values as attributes and the folder as its only child.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{
    /// <summary>
    /// The task result returned after a successful execution of the briefcase import task.
    /// </summary>
    [Serializable]
    public sealed class ImportBriefcaseTaskResult : ILfSerializable
    {
        public const string XmlElementName = "ImportBriefcaseResult";
        public const string XmlAttributeCreatedNewFolder = "CreatedNewFolder";
        public const string XmlAttributeWarningCount = "WarningCount";
        public const string XmlAttributeLogFile = "LogFile";
        public ImportBriefcaseTaskResult()
        {
            // ParentFolder starts non-null, so ImportBriefcaseModule can set its fields directly.
            ParentFolder = new ObnevioTaskEntry();
        }

        /// <summary>
        /// Gets or sets whether the destination folder was newly created.
        /// </summary>
        public bool CreatedNewFolder { get; set; }

        /// <summary>
        /// The folder the briefcase was imported into
        /// </summary>
        public ObnevioTaskEntry ParentFolder { get; set; }

        public int WarningCount { get; set; }
        public string LogFileName { get; set;}
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.LogFileName = reader.GetAttribute(XmlAttributeLogFile);
                // Missing attributes default to 0 warnings and CreatedNewFolder false, while a
                // missing LogFile leaves LogFileName null.
                this.WarningCount = Serialization.XmlUtility.GetAttributeAsInt32(reader, XmlAttributeWarningCount, 0);
                this.CreatedNewFolder = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCreatedNewFolder, false);
                reader.ReadStartElement(XmlElementName);
                // A fresh ObnevioTaskEntry replaces the current one before reading, so no values
                // from an earlier ParentFolder carry over.
                this.ParentFolder = new ObnevioTaskEntry();
                this.ParentFolder.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWarningCount, this.WarningCount);
            writer.WriteAttributeString(XmlAttributeLogFile, this.LogFileName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCreatedNewFolder, this.CreatedNewFolder);
            this.ParentFolder.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
