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
    }
}
