/*
 * Whether a date adjustment adds or subtracts; Add is 0 and thus the default.
 */
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public enum AdjustmentOperator
    {
        [CommonWorkflowDisplayName("Add")]
        Add, 
        [CommonWorkflowDisplayName("Subtract")]
        Subtract
    }
}
