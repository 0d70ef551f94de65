using System;
using System.Collections.Generic;
using System.Globalization;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The parameters a workflow instance was started with, as the root activity keeps them; and
    /// what the runtime takes out of them for the root's own properties (the initiator, the
    /// starting entry and the workflow's name, version and starting rule).
    /// </summary>
    [Serializable]
    public class WorkflowParameters
    {
        public static readonly DependencyProperty WorkflowParametersProperty =
            DependencyProperty.RegisterAttached("WorkflowParameters", typeof(WorkflowParameters), typeof(WorkflowParameters));

        public WorkflowParameters(Dictionary<string, object> parameters)
        {
            this.Parameters = new Dictionary<string, object>(parameters);
        }

        public Dictionary<string, object> Parameters { get; private set; }

        /// <summary>The initiator the parameters name (LfUser, LfUserSID, LfUserEmail), set as the root's Initiator.</summary>
        public static Initiator SetInitiator(IDictionary<string, object> parameters, IDictionary<string, object> rootParameters)
        {
            Initiator initiator = new Initiator(Text(parameters, "LfUser"), Text(parameters, "LfUserSID")) { Email = Text(parameters, "LfUserEmail") };
            rootParameters["Initiator"] = initiator;
            return initiator;
        }

        /// <summary>The starting entry the parameters name (LfEntryPath, LfEntryId, LfEntryGuid, LfRepository, LfServer), set as the root's StartingEntry.</summary>
        public static EntryInformation82 SetStartingEntry(IDictionary<string, object> parameters, IDictionary<string, object> rootParameters)
        {
            EntryInformation82 entry = new EntryInformation82
            {
                FullPath = Text(parameters, "LfEntryPath"),
                Repository = Text(parameters, "LfRepository"),
                Server = Text(parameters, "LfServer")
            };
            int id;
            if (int.TryParse(Text(parameters, "LfEntryId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                entry.Id = id;
            Guid guid;
            if (Guid.TryParse(Text(parameters, "LfEntryGuid"), out guid))
                entry.Guid = guid;
            rootParameters["StartingEntry"] = entry;
            return entry;
        }

        /// <summary>
        /// The workflow's name (its display name when the parameters name none), version and starting rule, set as the
        /// root's, and with the starting user (and an invoked instance's invoker) as the root's <see cref="ObnevioWorkflowInformation"/>;
        /// an invoked instance's invoker and, for a synchronous invoke, where its end is sent, as the root's too.
        /// </summary>
        public static void SetWorkflowInformation(IDictionary<string, object> parameters, IDictionary<string, object> rootParameters)
        {
            string name = Text(parameters, "WorkflowName");
            rootParameters["WorkflowName"] = string.IsNullOrEmpty(name) ? Text(parameters, "DisplayName") : name;
            ObnevioWorkflowInformation information = new ObnevioWorkflowInformation { DisplayName = Text(parameters, "DisplayName"), RuleName = Text(parameters, "RuleName"), User = Text(parameters, "User") };
            object version;
            if (parameters.TryGetValue("WorkflowVersion", out version) && version != null)
                rootParameters["WorkflowVersion"] = information.Version = Convert.ToInt32(version, CultureInfo.InvariantCulture);
            rootParameters["RuleName"] = information.RuleName;
            Guid parent;
            if (Guid.TryParse(Text(parameters, CommonWorkflowSR.Identifiers.InvokeWFID), out parent))
            {
                information.ParentWorkflowId = parent;
                object depth;
                rootParameters["InvokerInformation"] = new WorkflowInvokerInformation { InvokingWorkflowName = Text(parameters, CommonWorkflowSR.Identifiers.InvokeWFName), InvokingInstanceId = parent,
                    ActivityName = Text(parameters, CommonWorkflowSR.Identifiers.SyncWorkflow_ActivityDisplayName),
                    InvokeStackDepth = parameters.TryGetValue(CommonWorkflowSR.Identifiers.InvokeDepth, out depth) && depth != null ? Convert.ToInt32(depth, CultureInfo.InvariantCulture) : 1 };
                // A synchronous invoke waits on a queue of its step, which this instance's end is sent to.
                string queue = Text(parameters, CommonWorkflowSR.Identifiers.SyncWorkflow_WorkflowQueue);
                if (!string.IsNullOrEmpty(queue))
                    rootParameters["InstanceCallback"] = new InstanceCallbackInformation { InvokingInstanceId = parent, QueueName = queue, Address = Text(parameters, CommonWorkflowSR.Identifiers.SyncWorkflow_NotifyQueue),
                        ActivityName = Text(parameters, CommonWorkflowSR.Identifiers.SyncWorkflow_ActivityName), WorkflowId = Convert.ToInt32(parameters[CommonWorkflowSR.Identifiers.SyncWorkflow_WorkflowId], CultureInfo.InvariantCulture) };
            }
            rootParameters["WorkflowInformation"] = information;
        }

        private static string Text(IDictionary<string, object> parameters, string key)
        {
            object value;
            return parameters.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }
    }
}
