using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// What a client sends along with a workflow to publish; the publishing context carries it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowPublisherData
    {
    }

    /// <summary>
    /// Choices of a publish.
    /// </summary>
    [Flags]
    [DataContract]
    public enum WorkflowPublisherFlags
    {
        [EnumMember] None = 0,
    }
}
