/*
 * Searches workflow definitions through the Federated Search Engine for the "Value" parameter and
 * removes any result the caller may not view. It then queues the remaining results for download
 * and returns the transfer id. The query is read in `Initialize` and used in `Execute`. If the
 * engine interface is unavailable, the operation throws a licensing error instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow
{
    public class SearchWorkflowDefinitionsOperation : WcfOperationBase
    {
        protected override KnownOperation Operation
        {
            get { return KnownOperation.SearchWorkflowDefinitions; }
        }

        private string query;

        public override void Initialize(WcfOperationContext context)
        {
            // Only stored at this point; the search runs later in `Execute`.
            query = context.Parameters.GetParameter<string>("Value");
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            IFSESystem fseInterface = ServerApplication.GetSystemInterface<IFSESystem>();
            // A null interface means the server has no search engine support, so the request fails
            // with the not-licensed error code.
            if (fseInterface == null)
            {
                throw WER.NewInvalidOperationException((int)LFErrorCodes.WorkflowNotLicensedToSupportFSE,
                    WER.NewNotSupportedException("The Federated Search Engine is not supported by this version of Workflow."),
                    "Federated Search Engine");
            }

            // The stopwatch times only the `SearchDefinitions` call, not the permission filtering
            // that follows.
            var watch = new Stopwatch();
            watch.Start();

            List<WorkflowCategoryData> results = fseInterface.SearchDefinitions(query);

            watch.Stop();

            System.Security.Principal.IPrincipal callerPrincipal = Thread.CurrentPrincipal;
            System.Security.Principal.IPrincipal initiatingPrincipal 
                = PermissionChecker.GetPrincipalFromOperationContext(context);

            // Review every result and drop those the caller may not view
            for (int i = results.Count - 1; i >= 0; --i)
            {
                // The check uses both the thread's current principal and the principal taken from
                // the operation context. The loop runs backwards so that `RemoveAt` does not shift
                // entries still waiting to be checked.
                if (!PermissionChecker.IsAuthorizedToViewWorkflow(results[i].Id, callerPrincipal, initiatingPrincipal))
                {
                    results.RemoveAt(i);
                }
            }

            // `ResultCount` is the count after filtering, so it matches the array assigned below.
            var searchResults = new FSEWorkflowDefintionSearchResults()
            {
                SearchTime = watch.Elapsed,
                ResultCount = results.Count,
                StartIndex = 0               
            };

            searchResults.Results = results.ToArray();

            // The size decides the transport: 50 or more results go through a binary file
            // download, and fewer stay in memory. For example, 49 results use `MemoryDownload` and
            // 50 use `BinaryFileDownload`.
            ItemDownloadBase transfer = results.Count >= 50 ? (ItemDownloadBase)new BinaryFileDownload(searchResults) : new MemoryDownload<FSEWorkflowDefintionSearchResults>(searchResults);
            context.PendingDownload = transfer;
            // The caller receives only the transfer id and fetches the results through the pending
            // download.
            return WcfOperationResult.Create(transfer.TransferId);
        }
    }
}
