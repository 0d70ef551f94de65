using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Whether an instance runs with debug tracking, kept on its root activity; the completion
    /// handler then tracks the instance's cookies and tokens.
    /// </summary>
    [Serializable]
    public class WorkflowDebuggingInformation
    {
        public static readonly DependencyProperty WorkflowDebuggingProperty = DependencyProperty.RegisterAttached("WorkflowDebugging", typeof(WorkflowDebuggingInformation), typeof(WorkflowDebuggingInformation));

        public bool Enabled { get; set; }
    }
}
