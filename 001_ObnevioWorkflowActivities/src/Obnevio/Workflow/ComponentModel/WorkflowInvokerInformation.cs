using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The workflow instance that invoked this one, kept on the root activity.</summary>
    [Serializable]
    public class WorkflowInvokerInformation
    {
        public static readonly DependencyProperty InvokerInformationProperty = DependencyProperty.RegisterAttached("InvokerInformation", typeof(WorkflowInvokerInformation), typeof(WorkflowInvokerInformation));

        public string InvokingWorkflowName { get; set; }

        public Guid InvokingInstanceId { get; set; }

        /// <summary>The name of the activity (or rule) that invoked this workflow.</summary>
        public string ActivityName { get; set; }

        /// <summary>How deep this instance stands in a chain of invoked workflows; the first workflow is 1.</summary>
        public int InvokeStackDepth { get; set; }
    }
}
