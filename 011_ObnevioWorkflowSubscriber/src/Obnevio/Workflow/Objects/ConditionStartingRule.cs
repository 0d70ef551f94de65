using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A starting rule that starts its workflow when a repository event satisfies its condition:
    /// the subscriber evaluates <see cref="ConditionXml"/> and sends the start to the server's
    /// creation queue.
    /// </summary>
    public class ConditionStartingRule
    {
        private readonly WorkflowStartingRuleInfo info;
        private readonly string creationQueueAddress;

        internal ConditionStartingRule(WorkflowStartingRuleInfo info, string creationQueueAddress)
        {
            this.info = info;
            this.creationQueueAddress = creationQueueAddress;
        }

        /// <summary>The rule as the server sent it (a <see cref="WorkflowStartingRuleInfo"/>).</summary>
        public object BackingObject
        {
            get { return this.info; }
        }

        public string Name
        {
            get { return this.info.Name; }
        }

        public int WorkflowId
        {
            get { return this.info.WorkflowId; }
        }

        public string WorkflowName
        {
            get { return this.info.WorkflowName; }
        }

        public bool IsActive
        {
            get { return this.info.IsActive; }
        }

        /// <summary>The rule's condition, as the condition serializer writes it.</summary>
        public string ConditionXml
        {
            get { return this.info.ConditionXml; }
        }

        /// <summary>Start on the entry the event happened to.</summary>
        public bool TriggerOnEntry
        {
            get { return this.info.TriggerOnEntry; }
        }

        /// <summary>Start on the folder the entry was in (its parent, or a move's or copy's source folder).</summary>
        public bool TriggerOnSourceFolder
        {
            get { return this.info.TriggerOnSourceFolder; }
        }

        /// <summary>Start on the folder the entry went to (its parent, or a move's or copy's destination folder).</summary>
        public bool TriggerOnDestinationFolder
        {
            get { return this.info.TriggerOnDestinationFolder; }
        }

        /// <summary>Start on the entry a copy was made from.</summary>
        public bool TriggerOnCopiedEntrySource
        {
            get { return this.info.TriggerOnCopiedEntrySource; }
        }

        /// <summary>
        /// Asks the server, through its creation queue, to start the rule's workflow on the entry
        /// for the initiator.
        /// </summary>
        public void TriggerStartingRule(StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options)
        {
            var parameters = new Dictionary<string, object>();
            if (options != null)
            {
                foreach (KeyValuePair<string, object> parameter in options.AdditionalParameters)
                {
                    parameters[parameter.Key] = parameter.Value;
                }
            }
            if (startingEntry != null)
            {
                startingEntry.AddTo(parameters);
            }
            if (initiator != null)
            {
                parameters["LfUser"] = initiator.Name;
                parameters["LfUserSID"] = initiator.SID;
            }
            var details = new WorkflowCreationDetails(WorkflowId, Name, parameters)
            {
                WorkflowName = WorkflowName,
                OriginMachineName = Environment.MachineName,
            };
            QueuedServices.Send<ICreationService>(this.creationQueueAddress, service => service.CreateWorkflow(details));
        }
    }
}
