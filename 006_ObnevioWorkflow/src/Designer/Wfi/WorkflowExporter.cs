using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Designer.Wfi
{
    /// <summary>
    /// Writes published workflows into a workflow export file (.wfi): an XML document whose
    /// ExportedWorkflows element names the version of the designer that wrote it (the import reads it as the file format version) and holds, for each
    /// workflow, its name, description and version and its definition as the server keeps it.
    /// </summary>
    public static class WorkflowExporter
    {
        public static void Export(IEnumerable<PublishedWorkflow> workflows, string path, WorkflowConnection connection, Version designerVersion)
        {
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("ExportedWorkflows");
                writer.WriteAttributeString("Version", designerVersion.ToString());
                foreach (PublishedWorkflow workflow in workflows)
                {
                    var data = new ItemData(KnownTransfer.DefinitionXml);
                    data.SetParameter(ParameterSet.IdParameter, workflow.Id);
                    string definition = Encoding.UTF8.GetString(connection.Transfer(data).Content);

                    writer.WriteStartElement("Workflow");
                    writer.WriteAttributeString("Name", workflow.Name);
                    writer.WriteAttributeString("Description", workflow.Description ?? string.Empty);
                    writer.WriteAttributeString("Version", workflow.Version.ToString());
                    writer.WriteElementString("Definition", definition);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
