using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// The repository entry a new workflow instance starts on.
    /// </summary>
    [Serializable]
    public class StartingEntry
    {
        public StartingEntry(int id, string fullPath, Guid entryGuid, string repository, string server)
        {
            Id = id;
            FullPath = fullPath;
            EntryGuid = entryGuid;
            Repository = repository;
            Server = server;
        }

        public int Id { get; private set; }

        public string FullPath { get; private set; }

        public Guid EntryGuid { get; private set; }

        public string Repository { get; private set; }

        public string Server { get; private set; }

        /// <summary>Whether this stands for no entry (an instance started without one).</summary>
        public bool IsEmptyEntry
        {
            get { return this.Id <= 0; }
        }

        /// <summary>Writes the entry into an instance's starting parameters, under the names the server reads.</summary>
        internal void AddTo(IDictionary<string, object> parameters)
        {
            parameters["LfEntryPath"] = FullPath;
            parameters["LfEntryId"] = Id;
            parameters["LfEntryGuid"] = EntryGuid;
            parameters["LfServer"] = Server;
            parameters["LfRepository"] = Repository;
        }
    }

    /// <summary>
    /// How a new workflow instance is started: the parameters it gets beside its starting entry
    /// and initiator.
    /// </summary>
    public class WorkflowCreationOptions
    {
        public WorkflowCreationOptions()
            : this(false)
        {
        }

        /// <param name="moreThanOneWorkflow">Whether the event that starts it starts other workflows too.</param>
        public WorkflowCreationOptions(bool moreThanOneWorkflow)
        {
            MoreThanOneWorkflow = moreThanOneWorkflow;
            AdditionalParameters = new Dictionary<string, object>();
        }

        public bool MoreThanOneWorkflow { get; private set; }

        /// <summary>The id the new instance gets when it is started directly (Guid.Empty: the server gives one).</summary>
        public Guid WorkflowInstanceId { get; set; }

        /// <summary>Parameters the instance starts with, by name.</summary>
        public Dictionary<string, object> AdditionalParameters { get; private set; }

        /// <summary>The invoking activity's name, when another workflow's activity starts the instance.</summary>
        public string InvokingActivityDisplayName { get; private set; }

        /// <summary>The instance is started by another workflow's instance (EndWorkflowActivity reads these parameters).</summary>
        public void SetInvokingWorkflow(string workflowName, Guid instanceId)
        {
            AdditionalParameters["InvokeWorkflowName"] = workflowName;
            AdditionalParameters["InvokeWorkflowID"] = instanceId.ToString();
        }

        /// <summary>How deep the new instance stands in a chain of invoked workflows (1: invoked by a workflow nothing invoked).</summary>
        public int InvokeDepth { get; private set; }

        /// <summary>
        /// The invoking workflow and instance, the rule the new instance starts under (the invoking step), the invoker's
        /// management address and the depth, as start parameters named in CommonWorkflowSR.Identifiers.
        /// </summary>
        public void SetInvokingWorkflow(string workflowName, Guid instanceId, string invokingRuleName, string managementUrl, int invokeDepth)
        {
            SetInvokingWorkflow(workflowName, instanceId);
            InvokingActivityDisplayName = invokingRuleName;
            InvokeDepth = invokeDepth;
            AdditionalParameters[CommonWorkflowSR.Identifiers.SyncWorkflow_ActivityDisplayName] = invokingRuleName;
            AdditionalParameters[CommonWorkflowSR.Identifiers.InvokeWorkflow_InvokerManagementAddress] = managementUrl;
            AdditionalParameters[CommonWorkflowSR.Identifiers.InvokeDepth] = invokeDepth;
        }

        /// <summary>Where the new instance reports its end: the invoking workflow, step and queue, through the notification address.</summary>
        public void SetSynchronizationCallback(int workflowId, string activityName, string queueName, string address)
        {
            AdditionalParameters[CommonWorkflowSR.Identifiers.SyncWorkflow_WorkflowId] = workflowId;
            AdditionalParameters[CommonWorkflowSR.Identifiers.SyncWorkflow_ActivityName] = activityName;
            AdditionalParameters[CommonWorkflowSR.Identifiers.SyncWorkflow_WorkflowQueue] = queueName;
            AdditionalParameters[CommonWorkflowSR.Identifiers.SyncWorkflow_NotifyQueue] = address;
        }
    }
}
