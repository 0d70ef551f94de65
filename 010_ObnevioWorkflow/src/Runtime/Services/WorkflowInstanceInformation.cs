using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// The start information of an instance as tracked in user data "{10}": its parameters (the
    /// tracking service reads "RuleName" and "User") and the workflow version.
    /// </summary>
    [Serializable]
    public class WorkflowInstanceInformation
    {
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public int Version { get; set; }
    }
}
