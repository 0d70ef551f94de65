using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Reads a boolean option of the workflow server the designer works with and applies it to
    /// the designer's repository connections, as the server applies it to its own.
    /// </summary>
    public abstract class RetrieveServerOptionAction : DesignerAction
    {
        private readonly WorkflowServerOptionType option;

        protected RetrieveServerOptionAction(WorkflowServerOptionType option)
        {
            this.option = option;
        }

        protected abstract void Apply(bool value);

        protected override DesignerNotification Execute()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                var data = new ItemData(KnownTransfer.ServerOption);
                data.SetParameter(ParameterSet.IdParameter, (int)this.option);
                List<bool> values = connection.TransferItems<bool>(data);
                this.Apply(values.Count > 0 && values[0]);
            }
            return DesignerNotification.Empty;
        }
    }

    /// <summary>Connect to repositories over SSL when the server does.</summary>
    public class RetrieveSSLOptionAction : RetrieveServerOptionAction
    {
        public RetrieveSSLOptionAction() : base(WorkflowServerOptionType.UseSSL) { }

        protected override void Apply(bool value)
        {
            ConnectionManager.CreateWithSSL = value;
        }
    }

    public class RetrieveRemoveProfileConnectionOptionAction : RetrieveServerOptionAction
    {
        public RetrieveRemoveProfileConnectionOptionAction() : base(WorkflowServerOptionType.RemoveProfileConnection) { }

        protected override void Apply(bool value)
        {
            ConnectionManager.RemoveProfileConnection = value ? true : (bool?)null;
        }
    }

    /// <summary>Warn before a workflow older than the published one is published or run.</summary>
    public class RetrieveNotifyPublishOldWorkflowAction : RetrieveServerOptionAction
    {
        public RetrieveNotifyPublishOldWorkflowAction() : base(WorkflowServerOptionType.NotifyPublishingOldWorkflow) { }

        protected override void Apply(bool value)
        {
            ConnectionManager.NotifyPublishOldWorkflow = value ? true : (bool?)null;
        }
    }

    public class RetrieveRemoveSystemProfilesOptionAction : RetrieveServerOptionAction
    {
        public RetrieveRemoveSystemProfilesOptionAction() : base(WorkflowServerOptionType.RemoveSystemProfiles) { }

        protected override void Apply(bool value)
        {
            ConnectionManager.RemoveSystemProfiles = value;
        }
    }
}
