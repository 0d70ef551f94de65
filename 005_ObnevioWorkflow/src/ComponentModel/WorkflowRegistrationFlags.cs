using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The workflow option WorkflowFlags (WorkflowInformation.Flags): BPJSDebugging gives a
    /// workflow's information the URLs of its business process views.
    /// </summary>
    [Flags]
    public enum WorkflowRegistrationFlags
    {
        None = 0,
        BPJSDebugging = 0x2,
    }
}
