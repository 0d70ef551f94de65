/*
 * Units an adjustment can step by, from Years down to Seconds, numbered 0 to 6 in declaration
 * order with Years as 0 the default; each has a display-name key.
 */
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public enum AdjustmentUnit
    {
        [CommonWorkflowDisplayName("Duration_Years")]
        Years, 
        [CommonWorkflowDisplayName("Duration_Months")]
        Months, 
        [CommonWorkflowDisplayName("Duration_Weeks")]
        Weeks, 
        [CommonWorkflowDisplayName("Duration_Days")]
        Days, 
        [CommonWorkflowDisplayName("Duration_Hours")]
        Hours, 
        [CommonWorkflowDisplayName("Duration_Minutes")]
        Minutes, 
        [CommonWorkflowDisplayName("Duration_Seconds")]
        Seconds
    }
}
