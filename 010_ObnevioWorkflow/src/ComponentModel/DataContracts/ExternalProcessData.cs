using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A helper process that the server started to run a workflow task and that still runs.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ExternalProcessData
    {
        [DataMember] public int ProcessId { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public string Arguments { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
    }
}
