using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// How the designer's run command starts a workflow: the workflow, its starting entry, the initiator, the
    /// parameters and whether it runs in debug mode, shows the new instances or runs on each entry of a folder.
    /// The run command keeps them as XML in <see cref="WFSettings.DebugOptions"/>.
    /// </summary>
    public class RunWorkflowOptions
    {
        public RunWorkflowOptions()
        {
            this.Parameters = new List<InstanceParameter>();
        }

        public string WorkflowName { get; set; }

        /// <summary>The starting entry's id as typed or browsed; empty for none.</summary>
        public string StartingEntryId { get; set; }

        public string StartingEntryFullPath { get; set; }

        public Guid StartingEntryGuid { get; set; }

        public string StartingEntryServerName { get; set; }

        public string StartingEntryRepositoryName { get; set; }

        public string InitiatorName { get; set; }

        public string InitiatorSID { get; set; }

        public bool DebugMode { get; set; }

        /// <summary>Whether each new instance is shown once the server tracks it.</summary>
        public bool ViewInstances { get; set; }

        /// <summary>Whether a folder as starting entry starts one instance on each entry in it.</summary>
        public bool RunOnEachDocument { get; set; }

        /// <summary>The parameter values the instance starts with, by token name (a string, or a string[] when multivalued).</summary>
        public List<InstanceParameter> Parameters { get; private set; }

        /// <summary>
        /// The options as XML. A parameter whose value is still its design value (in designValues, by name) is
        /// not written, so that a later change of the workflow's design value is what a run with these options takes.
        /// </summary>
        public string GetXml(Dictionary<string, string[]> designValues)
        {
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("RunWorkflowOptions");
                    WriteAttribute(writer, "WorkflowName", this.WorkflowName);
                    WriteAttribute(writer, "InitiatorName", this.InitiatorName);
                    WriteAttribute(writer, "InitiatorSID", this.InitiatorSID);
                    writer.WriteAttributeString("DebugMode", XmlConvert.ToString(this.DebugMode));
                    writer.WriteAttributeString("ViewInstances", XmlConvert.ToString(this.ViewInstances));
                    writer.WriteAttributeString("RunOnEachDocument", XmlConvert.ToString(this.RunOnEachDocument));
                    writer.WriteStartElement("StartingEntry");
                    WriteAttribute(writer, "Id", this.StartingEntryId);
                    WriteAttribute(writer, "FullPath", this.StartingEntryFullPath);
                    writer.WriteAttributeString("Guid", this.StartingEntryGuid.ToString());
                    WriteAttribute(writer, "Server", this.StartingEntryServerName);
                    WriteAttribute(writer, "Repository", this.StartingEntryRepositoryName);
                    writer.WriteEndElement();
                    foreach (InstanceParameter parameter in this.Parameters)
                    {
                        string[] values = parameter.Value as string[] ?? (parameter.Value == null || parameter.Value as string == string.Empty ? new string[0] : new string[] { Convert.ToString(parameter.Value) });
                        string[] designValue;
                        if (designValues != null && designValues.TryGetValue(parameter.TokenName, out designValue) && (designValue ?? new string[0]).SequenceEqual(values))
                            continue;
                        writer.WriteStartElement("Parameter");
                        writer.WriteAttributeString("Name", parameter.TokenName);
                        writer.WriteAttributeString("Multivalued", XmlConvert.ToString(parameter.Value is string[]));
                        foreach (string value in values)
                            writer.WriteElementString("Value", value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return text.ToString();
            }
        }

        /// <summary>Takes the options that <see cref="GetXml"/> wrote.</summary>
        public void ReadXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;
            this.WorkflowName = ReadAttribute(root, "WorkflowName");
            this.InitiatorName = ReadAttribute(root, "InitiatorName");
            this.InitiatorSID = ReadAttribute(root, "InitiatorSID");
            this.DebugMode = XmlConvert.ToBoolean(root.GetAttribute("DebugMode"));
            this.ViewInstances = XmlConvert.ToBoolean(root.GetAttribute("ViewInstances"));
            this.RunOnEachDocument = XmlConvert.ToBoolean(root.GetAttribute("RunOnEachDocument"));
            XmlElement entry = (XmlElement)root.SelectSingleNode("StartingEntry");
            this.StartingEntryId = ReadAttribute(entry, "Id");
            this.StartingEntryFullPath = ReadAttribute(entry, "FullPath");
            this.StartingEntryGuid = new Guid(entry.GetAttribute("Guid"));
            this.StartingEntryServerName = ReadAttribute(entry, "Server");
            this.StartingEntryRepositoryName = ReadAttribute(entry, "Repository");
            this.Parameters.Clear();
            foreach (XmlElement parameter in root.SelectNodes("Parameter"))
            {
                string[] values = parameter.SelectNodes("Value").Cast<XmlNode>().Select(node => node.InnerText).ToArray();
                object value = XmlConvert.ToBoolean(parameter.GetAttribute("Multivalued")) ? values : (object)(values.Length == 0 ? string.Empty : values[0]);
                this.Parameters.Add(new InstanceParameter(parameter.GetAttribute("Name"), value));
            }
        }

        private static void WriteAttribute(XmlWriter writer, string name, string value)
        {
            if (value != null)
                writer.WriteAttributeString(name, value);
        }

        private static string ReadAttribute(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }
    }
}
