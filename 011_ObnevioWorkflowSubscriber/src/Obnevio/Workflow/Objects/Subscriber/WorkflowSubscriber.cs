using System.Collections.Generic;
using Obnevio.Workflow.Activities.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.Diagnostics;

namespace Obnevio.Workflow.Objects.Subscriber
{
    /// <summary>
    /// A subscriber's calls to the workflow server over one connection: its registration, the
    /// starting rules and wait conditions it evaluates, its usage statistics and its trace.
    /// </summary>
    public partial class WorkflowSubscriber
    {
        public WorkflowSubscriber(WorkflowConnection connection)
        {
            Connection = connection;
        }

        public WorkflowConnection Connection { get; private set; }

        /// <summary>Registers the subscriber under its name, so that the server lists it.</summary>
        public void RegisterSubscriber(string subscriberName)
        {
            var command = new OperationCommand(KnownOperation.RegisterSubscriber);
            command.SetParameter(ParameterSet.NameParameter, subscriberName);
            Connection.ExecuteCommand(command);
        }

        /// <summary>The published workflows' starting rules; a name limits them to that workflow.</summary>
        public List<ConditionStartingRule> GetSubscriberRules(string workflowName)
        {
            var data = new ItemData(KnownTransfer.SubscriberRules);
            if (workflowName != null)
            {
                data.SetParameter(ParameterSet.NameParameter, workflowName);
            }
            var rules = new List<ConditionStartingRule>();
            foreach (WorkflowStartingRuleInfo info in Connection.TransferItems<WorkflowStartingRuleInfo>(data))
            {
                rules.Add(new ConditionStartingRule(info, Connection.ConnectionResults.CreationQueueAddress));
            }
            return rules;
        }

        /// <summary>Sends one trace record of the subscriber to the server's subscriber tracing queue.</summary>
        public void LogSubscriberTrace(string subscriberName, string repositoryGuid, TraceContentType traceContentType, long sequenceNumber, object traceContent)
        {
            QueuedServices.Send<ISubscriberTracingService>(Connection.ConnectionResults.SubscriberTracingQueueAddress,
                service => service.Trace(subscriberName, repositoryGuid, (int)traceContentType, sequenceNumber, traceContent, null));
        }

        public ObnevioSubscriberStats ConstructNewStats()
        {
            return new ObnevioSubscriberStats(Connection);
        }
    }

    /// <summary>A subscriber's usage statistics as it reports them to the server.</summary>
    public class ObnevioSubscriberStats
    {
        private readonly WorkflowConnection connection;
        private SubscriberStatData stats;

        internal ObnevioSubscriberStats(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        public void UpdateStats(SubscriberStatData stats)
        {
            this.stats = stats;
        }

        /// <summary>Stores the statistics on the server.</summary>
        public void Update()
        {
            var command = new OperationCommand(KnownOperation.UpdateStats);
            command.SetParameter("Value", this.stats);
            this.connection.ExecuteCommand(command);
        }
    }
}
