using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A starting rule that starts its workflow when a repository event satisfies its condition:
    /// the subscriber evaluates <see cref="ConditionXml"/> and sends the start to the server's
    /// creation queue; the designer sets the event (<see cref="Trigger"/>) and the entry the
    /// workflow starts on (<see cref="WorkflowInvokeTarget"/>).
    /// </summary>
    public class ConditionStartingRule : StartingRule
    {
        private readonly WorkflowStartingRuleInfo info;
        private readonly string creationQueueAddress;

        internal ConditionStartingRule(WorkflowStartingRuleInfo info, string creationQueueAddress)
            : base(info)
        {
            this.info = info;
            this.creationQueueAddress = creationQueueAddress;
        }

        internal ConditionStartingRule(WorkflowStartingRuleInfo info)
            : this(info, null)
        {
        }

        /// <summary>The rule as the server sent it (a <see cref="WorkflowStartingRuleInfo"/>).</summary>
        public object BackingObject
        {
            get { return this.info; }
        }

        /// <summary>The repository event the rule reacts to (the server's <see cref="CreationTriggers"/>).</summary>
        public ConditionStartingRuleTrigger Trigger
        {
            get
            {
                switch (this.info.CreationTrigger)
                {
                    case CreationTriggers.AddEntry: return ConditionStartingRuleTrigger.Creation;
                    case CreationTriggers.ProcessCompleted: return ConditionStartingRuleTrigger.Change;
                    case CreationTriggers.MoveEntry: return ConditionStartingRuleTrigger.Move;
                    case CreationTriggers.CopyEntry: return ConditionStartingRuleTrigger.Copy;
                    case CreationTriggers.DeleteEntry: return ConditionStartingRuleTrigger.Deletion;
                    case CreationTriggers.AnnotationCreated: return ConditionStartingRuleTrigger.Annotation;
                    case CreationTriggers.DocumentSigned: return ConditionStartingRuleTrigger.Signature;
                    default: return ConditionStartingRuleTrigger.Unknown;
                }
            }
            set
            {
                switch (value)
                {
                    case ConditionStartingRuleTrigger.Creation: this.info.CreationTrigger = CreationTriggers.AddEntry; break;
                    case ConditionStartingRuleTrigger.Change: this.info.CreationTrigger = CreationTriggers.MetadataChanged; break;
                    case ConditionStartingRuleTrigger.Move: this.info.CreationTrigger = CreationTriggers.MoveEntry; break;
                    case ConditionStartingRuleTrigger.Copy: this.info.CreationTrigger = CreationTriggers.CopyEntry; break;
                    case ConditionStartingRuleTrigger.Deletion: this.info.CreationTrigger = CreationTriggers.DeleteEntry; break;
                    case ConditionStartingRuleTrigger.Annotation: this.info.CreationTrigger = CreationTriggers.AnnotationCreated; break;
                    case ConditionStartingRuleTrigger.Signature: this.info.CreationTrigger = CreationTriggers.DocumentSigned; break;
                    default: this.info.CreationTrigger = CreationTriggers.None; break;
                }
            }
        }

        /// <summary>The entry the workflow starts on, kept as the TriggerOn flags the subscriber reads.</summary>
        public ConditionStartingRuleTarget WorkflowInvokeTarget
        {
            get
            {
                if (this.info.TriggerOnCopiedEntrySource)
                    return ConditionStartingRuleTarget.OriginalEntry;
                if (this.info.TriggerOnSourceFolder)
                    return ConditionStartingRuleTarget.CurrentFolder;
                if (this.info.TriggerOnDestinationFolder)
                    return ConditionStartingRuleTarget.CurrentEntry;
                return ConditionStartingRuleTarget.Default;
            }
            set
            {
                this.info.TriggerOnEntry = value == ConditionStartingRuleTarget.Default;
                this.info.TriggerOnDestinationFolder = value == ConditionStartingRuleTarget.CurrentEntry;
                this.info.TriggerOnSourceFolder = value == ConditionStartingRuleTarget.CurrentFolder;
                this.info.TriggerOnCopiedEntrySource = value == ConditionStartingRuleTarget.OriginalEntry;
            }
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
