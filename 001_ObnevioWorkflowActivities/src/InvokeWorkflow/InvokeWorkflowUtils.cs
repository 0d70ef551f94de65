/*
 * Builds the WorkflowCreationOptions for a workflow started by an Invoke activity. It records the
 * invoking workflow's name, instance, rule name, management service URL and invoke depth. For
 * synchronous invocations only, it also records where the child should call back.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    //---------------------------------------------------
    // Utilities for the Invoke Activities
    //---------------------------------------------------
    internal static class InvokeWorkflowUtils
    {
        /// <summary>
        /// Create a Workflow Creation Options object to go with our CreateWorkflow call.
        /// </summary>
        public static WorkflowCreationOptions CreateWorkflowCreationOptions(InvokeWorkflowOptions options, Activity rootActivity, Guid instanceId, String activityName, InstanceCallbackInformation callbackInformation)
        {
            WorkflowCreationOptions newWorkflow = new WorkflowCreationOptions();

            // The display name from ObnevioWorkflowInformation is preferred; the root activity's
            // Name is used only when that property is unset.
            string workflowName = rootActivity.Name;
            ObnevioWorkflowInformation workflowInformation = rootActivity.GetValue(ObnevioWorkflowInformation.WorkflowInformationProperty) as ObnevioWorkflowInformation;
            if (workflowInformation != null)
                workflowName = workflowInformation.DisplayName;

            // Depth counts the chain of invocations: a root with no invoker information gives the
            // child depth 1, and a root that was itself invoked at depth 2 gives depth 3.
            int invokeStackDepth = 1;
            WorkflowInvokerInformation wii = rootActivity.GetValue(WorkflowInvokerInformation.InvokerInformationProperty) as WorkflowInvokerInformation;
            if (wii != null)
                invokeStackDepth = wii.InvokeStackDepth + 1;

            string invokingRuleName = String.IsNullOrWhiteSpace(options.InvokingRuleName) ? activityName : options.InvokingRuleName;
            newWorkflow.SetInvokingWorkflow(workflowName, instanceId, invokingRuleName, ServerApplication.ManagementServiceUrl, invokeStackDepth);

            // callbackInformation is read only in this branch, so it is not needed when SyncMode
            // is anything other than Synchronous.
            if (options.SyncMode == SyncModeOptions.Synchronous)
            {
                newWorkflow.SetSynchronizationCallback(callbackInformation.WorkflowId, callbackInformation.ActivityName, callbackInformation.QueueName, callbackInformation.Address);
            }

            return newWorkflow;
        }
    }
}
