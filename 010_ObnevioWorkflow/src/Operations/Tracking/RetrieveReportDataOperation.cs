/*
 * Streams historic workflow instance data that matches a filter to the client as a binary
 * download. Initialize first demands the ViewHistory permission. It then resolves the filter
 * options: a FilterId in the sent options, or the id parameter when no options were sent, is
 * replaced by the saved filter's options. Execute fills in viewer links for each matching instance
 * the current or delegated principal may view, serializes it, and returns the transfer id.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using System;
using System.Security.Principal;
using System.Threading;

namespace Obnevio.Workflow.Operations.Tracking
{
    /// <summary>
    /// Returns a list of all workflow instances that match the given criteria.
    /// </summary>
    internal sealed class RetrieveReportDataOperation : WcfOperationBase
    {
        /// <summary>
        /// Flag tested on each instance to decide whether business process viewer links are added.
        /// </summary>
        private const long BusinessProcessInstanceFlag = 2L;

        private FilterOptions options;

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.RetrieveReportData;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // Checked before any parameter is read, so a caller without ViewHistory fails before a
            // saved filter is loaded.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ViewHistory);
            this.options = context.Parameters.GetParameter<FilterOptions>("Value");
            if (this.options == null || this.options.FilterId.HasValue)
            {
                Guid? filterId = null;
                if (this.options != null)
                {
                    filterId = this.options.FilterId;
                }
                else
                {
                    filterId = context.Parameters.GetIdParameter<Guid>();
                }

                if (filterId.HasValue) // we only pass the filter id on the new-style queries.
                {
                    using (SearchFilterProvider filterProvider = new SearchFilterProvider())
                    {
                        Filter filter = filterProvider.GetFilter(filterId.Value);
                        this.options = filter.Options;
                    }
                }
            }

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            BinaryFileDownload fileDownload = new BinaryFileDownload();
            using (ActivityReportQuery rptQuery = new ActivityReportQuery())
            {
                // One formatter is created up front and reused for every item written in the loop.
                object formatter = fileDownload.CreateFormatter();
                fileDownload.IsSerializedItems = true;

                IPrincipal currentPrinc = Thread.CurrentPrincipal;
                IPrincipal delegatedPrinc = PermissionChecker.GetPrincipalFromOperationContext(context);

                foreach (WorkflowInstanceData wid in rptQuery.GetHistoricInstanceData(this.options))
                {
                    // Instances the caller may not view are skipped without any error.
                    if (!PermissionChecker.IsAuthorizedToViewWorkflow(wid.WorkflowId, currentPrinc, delegatedPrinc))
                    {
                        continue;
                    }

                    wid.WorkflowViewUrl = ServerApplication.GetUrlToInstance(wid.WorkflowName, wid.InstanceId);
                    if (wid.HasFlag(BusinessProcessInstanceFlag))
                    {
                        // Business process instances get two links: false for the normal view and
                        // true for the fullscreen one.
                        wid.BPViewUrl = ServerApplication.GetUrlToBPInstance(wid.WorkflowName, wid.InstanceId, false);
                        wid.FullscreenBPViewUrl = ServerApplication.GetUrlToBPInstance(wid.WorkflowName, wid.InstanceId, true);
                    }
                    fileDownload.SerializeItem(wid, formatter);
                }
            }

            // The download is attached only after all items are written, and is returned even when
            // nothing matched.
            context.PendingDownload = fileDownload;
            return WcfOperationResult.Create(fileDownload.TransferId);
        }
    }
}
