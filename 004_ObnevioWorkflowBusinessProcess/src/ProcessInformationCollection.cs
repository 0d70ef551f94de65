/*
 * Keeps a list of workflow name and server pairs and loads it from, or saves it to, a Processes
 * element. The string-based Add and Remove compare both fields ignoring case. ReadXml replaces the
 * whole contents, and SaveXml hands each item to its own SaveXml under one new Processes element.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.Generic;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// This is a convenience collection with two overloaded Add operations. 
    /// This allows using the collection initializer.
    /// </summary>
    [ComVisible(false)]
    public class ProcessInformationCollection : List<ProcessInformation>
    {
        public const string XmlElementName = "Processes";

        public void Add(string workflowName, string workflowServerName)
        {
            // A pair already present, compared ignoring case on both fields, makes this call a
            // no-op, so this overload adds no duplicates.
            foreach (var process in this)
            {
                if (string.Equals(process.WorkflowName, workflowName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(workflowServerName, process.WorkflowServer, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            ProcessInformation information = new ProcessInformation()
            {
                WorkflowName = workflowName,
                WorkflowServer = workflowServerName,
            };

            this.Add(information);
        }

        public void Remove(string workflowName, string workflowServerName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                var process = this[i];
                if (string.Equals(process.WorkflowName, workflowName, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(workflowServerName, process.WorkflowServer, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first match is removed; the method returns right after RemoveAt, so
                    // the shifted index is never reused.
                    this.RemoveAt(i);
                    return;
                }
            }
        }

        internal void ReadXml(XmlElement startInstructionsNode, IServiceProvider provider)
        {
            var processesNode = startInstructionsNode[XmlElementName];
            // Cleared before reading, so a missing Processes child leaves the collection empty.
            this.Clear();
            if (processesNode != null)
            {
                // GetElementsByTagName finds Process elements at any depth below Processes, not
                // only direct children.
                foreach (XmlElement workflowProcessNode in processesNode.GetElementsByTagName("Process"))
                {
                    var processInfo = ProcessInformation.CreateFromXml(workflowProcessNode, provider);
                    // This is the base List Add, so duplicate pairs read from the XML are kept.
                    this.Add(processInfo);
                }
            }
        }

        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            // A Processes element is written even when the collection is empty.
            XmlElement processNodes = parentElement.OwnerDocument.CreateElement(XmlElementName);
            parentElement.AppendChild(processNodes);

            foreach (var process in this)
            {
                process.SaveXml(processNodes, provider);
            }
        }
    }
}
