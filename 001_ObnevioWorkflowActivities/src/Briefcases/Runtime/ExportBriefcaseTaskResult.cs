/*
 * Carries the outcome of a briefcase export: the warning count, the exporter's log file name, the
 * workflow path of the output and whether the briefcase was empty. It is serialized as one element
 * whose attributes hold the scalar values and whose single child element holds the path.
 */
using System;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{
[Serializable]
    public sealed class ExportBriefcaseTaskResult:ILfSerializable
    {
        public const string XmlElementName = "ExportBriefcaseTaskResult";
        public const string XmlAttributeWarningCount="WarningCount";
        public const string XmlAttributeLogFile = "LogFile";
        public const string XmlElementWorkflowPath = "WorkflowPath";
        public const string XmlAttributeIsEmptyFile = "IsEmptyFile";

        public ExportBriefcaseTaskResult(){
    }

    public int WarningCount
    {
        get;
        set;
    }
    public string LogFileName{
        get;
        set;
    }

    public string WorkflowPath
    {
        get;
        set;
    }

    public bool IsEmptyFile
    {
        get;
        set;
    }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Missing attributes fall back to defaults: WarningCount 0 and IsEmptyFile false,
                // while a missing LogFile leaves LogFileName null.
                this.LogFileName = reader.GetAttribute(XmlAttributeLogFile);
                this.WarningCount = Serialization.XmlUtility.GetAttributeAsInt32(reader, XmlAttributeWarningCount, 0);
                this.IsEmptyFile = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsEmptyFile, false);
                reader.ReadStartElement(XmlElementName);
                // ReadElementContentAsString reads the text of the current child element and moves
                // past it without checking its name, so the path has to be the only child, as
                // WriteXml writes it.
                this.WorkflowPath = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWarningCount, this.WarningCount);
            writer.WriteAttributeString(XmlAttributeLogFile, this.LogFileName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsEmptyFile, this.IsEmptyFile);
            writer.WriteElementString(XmlElementWorkflowPath, this.WorkflowPath);
            writer.WriteEndElement();
        }
    }
}
