using System.IO;
using System.Linq;
using System.Xml;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Changes the repository business process that a workflow's client starting rule starts the workflow for: the
    /// process (named in the rule's document, else the one the workflow's business-process options name, else the
    /// live process of the workflow's name, else a new one) is opened with the workflow's business-process profile
    /// and handed to <see cref="MakeChanges"/>; the document it returns is kept as the rule's value on the server.
    /// </summary>
    public abstract class ModifyBusinessProcessAction : DesignerAction
    {
        protected ModifyBusinessProcessAction(PublishedWorkflow workflow, StartingRule clientStartingRule)
        {
            this.Workflow = workflow;
            this.StartingRule = clientStartingRule;
        }

        public PublishedWorkflow Workflow { get; private set; }

        public StartingRule StartingRule { get; private set; }

        /// <summary>The repository profile the process is read with; set while the action runs.</summary>
        public ConnectionProfile Profile { get; private set; }

        /// <summary>Whether the changes were given up (MakeChanges returned nothing).</summary>
        public bool WasCancelled { get; private set; }

        /// <summary>What the editors of the process ask for: its profile, the workflow or the rule (else null).</summary>
        public object GetService(System.Type serviceType)
        {
            if (serviceType == typeof(ConnectionProfile))
                return this.Profile;
            if (serviceType == typeof(PublishedWorkflow))
                return this.Workflow;
            if (serviceType == typeof(StartingRule))
                return this.StartingRule;
            return null;
        }

        protected void MarkCancelled()
        {
            this.WasCancelled = true;
        }

        /// <summary>The process's starting instructions (an empty document when it has none).</summary>
        protected StartingInstructionsDocument GetStartingInstructions(LFBusinessProcess process)
        {
            StartingInstructionsDocument document = new StartingInstructionsDocument();
            if (!string.IsNullOrWhiteSpace(process.StartInstructions))
                document.LoadXml(process.StartInstructions);
            return document;
        }

        /// <summary>Changes the process; the rule's new document, or null when nothing is to be kept.</summary>
        protected abstract ClientStartingRuleDocument MakeChanges(LFBusinessProcess process, StartingRule editedRule);

        protected override DesignerNotification Execute()
        {
            ClientStartingRuleDocument stored = new ClientStartingRuleDocument();
            if (!string.IsNullOrWhiteSpace(this.StartingRule.RuleValue))
                stored.LoadXml(this.StartingRule.RuleValue);

            LfSequentialWorkflowProxyBase root;
            using (StreamWrapper definition = this.Workflow.DownloadXml())
            using (XmlReader reader = XmlReader.Create(definition.InnerStream))
            {
                root = WorkflowSerializer.Instance.ReadWorkflowFromXml(reader).RootActivity as LfSequentialWorkflowProxyBase;
            }
            WorkflowBusinessProcessOptions options = root == null ? null : root.BusinessProcessOptions;
            System.Guid profileId;
            WorkflowConnectionProfile profile = options != null && System.Guid.TryParse(options.ConnectionProfileId, out profileId) ? root.ProfileCollection.GetProfile(profileId) : null;
            if (profile == null)
                throw WER.NewInvalidOperationException(WER.WerResources.ID696_INVALIDOPERATION_INVALID_BP_CONNECTIONPROFILE);
            this.Profile = profile.GetProfile(null, null);

            using (LFConnection connection = LFConnection.OpenConnection(this.Profile.ToConnectionInfo()))
            using (LFBusinessProcessDatabase processes = connection.Repository.GetBusinessProcessDatabase())
            {
                int processId = stored.BusinessProcessId != 0 ? stored.BusinessProcessId : options.LfProcessId;
                LFBusinessProcess process = processId != 0 ? processes.LookupProcessByID(processId) : null;
                if (process == null)
                    process = processes.GetLiveProcessesByName(this.Workflow.Name).FirstOrDefault();
                if (process == null)
                {
                    process = processes.CreateBusinessProcess();
                    process.Name = this.Workflow.Name;
                    process.Source = string.Format("WF:{0}", this.Workflow.Connection.Server.Information.ServiceName);
                    process.Create();
                }

                ClientStartingRuleDocument changed = this.MakeChanges(process, this.StartingRule);
                if (changed == null)
                    return DesignerNotification.Empty;
                this.StartingRule.RuleValue = changed.SaveXml();
                this.StartingRule.Update();
            }
            return DesignerNotification.Empty;
        }
    }
}
