using System;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Task options that can be written to XML and read back, so that a task can be queued,
    /// retried later or handed to another process.
    /// </summary>
    public interface ITaskOptionsSerialize
    {
        string ElementName { get; }

        void WriteXml(XmlWriter writer, IServiceProvider provider);

        void ReadXml(XmlReader reader, Version version, IServiceProvider provider);
    }

    /// <summary>
    /// What the task plumbing knows of the workflow runtime a task comes from.
    /// </summary>
    public interface IWorkflowRuntimeInfo
    {
        int WorkflowId { get; }

        string DisplayName { get; }

        string SafeName { get; }
    }
}
