/*
 * Two operations look up one workflow instance by its required id parameter and stream part of its
 * tracking details back as a binary download. RetrieveInstanceActivityMessagesOperation returns
 * the activity details, and RetrieveInstanceMessagesOperation returns the data items. Initialize
 * must run first to capture the id. Execute then fetches only the part it needs and checks that
 * the caller may view the owning workflow. It returns the download's transfer id, or the default
 * success result with no payload when the instance is missing or access is refused.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using System;

namespace Obnevio.Workflow.Operations.Tracking
{
    internal class RetrieveInstanceActivityMessagesOperation : WcfOperationBase
    {
        private Guid instanceId;

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.RetrieveInstanceActivityMessages;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            Guid? id = context.Parameters.GetIdParameter<Guid>();
            if (!id.HasValue)
            {
                // A missing id fails during initialization, before base.Initialize runs.
                throw WER.NewArgumentNullException("Id");
            }
            this.instanceId = id.Value;

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (SearchQuery searchQuery = new SearchQuery())
            {
                // Only activity details are loaded here; messages are skipped.
                WorkflowDetails wd = searchQuery.TryRetrieveWorkflowDetails(this.instanceId, retrieveActivityDetails: true, retrieveMessages: false);
                if (wd != null)
                {
                    // Check that we are authorized to view this workflow
                    if (PermissionChecker.IsAuthorizedToViewWorkflow(wd.WorkflowId, context))
                    {
                        BinaryFileDownload file = new BinaryFileDownload();
                        // The download is attached to the context before the items are serialized
                        // into it, and the client later fetches it by the returned transfer id.
                        context.PendingDownload = file;
                        file.SerializeItems(wd.ActivityDetails);
                        return WcfOperationResult.Create(file.TransferId);
                    }
                }
            }

            // A missing instance and a refused view both end here, so neither is distinguishable
            // from a successful call without data.
            return WcfOperationResult.DefaultSuccess;
        }
    }

    internal class RetrieveInstanceMessagesOperation : WcfOperationBase
    {
        private Guid instanceId;

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.RetrieveInstanceMessages;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            Guid? id = context.Parameters.GetIdParameter<Guid>();
            if (!id.HasValue)
            {
                throw WER.NewArgumentNullException("Id");
            }
            this.instanceId = id.Value;

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (SearchQuery searchQuery = new SearchQuery())
            {
                // The positional flags are the reverse of the operation above: no activity
                // details, messages loaded, and the resulting DataItems are what gets sent.
                WorkflowDetails wd = searchQuery.TryRetrieveWorkflowDetails(this.instanceId, false, true);
                if (wd != null)
                {
                    // Check that we are authorized to view this workflow
                    if (PermissionChecker.IsAuthorizedToViewWorkflow(wd.WorkflowId, context))
                    {
                        BinaryFileDownload file = new BinaryFileDownload();
                        context.PendingDownload = file;
                        file.SerializeItems(wd.DataItems);
                        return WcfOperationResult.Create(file.TransferId);
                    }
                }
            }

            return WcfOperationResult.DefaultSuccess;
        }
    }
}
