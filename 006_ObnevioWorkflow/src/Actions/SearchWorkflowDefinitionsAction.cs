/*
 * Loads all published workflows and, when the query is not empty, asks the server to search their
 * definitions. It then downloads the single result set by its pending transfer id and keeps only
 * the workflows whose Id is among the results. The listing notification carries the kept workflows
 * in server order. Any exception, whether in listing, searching or downloading, becomes an error
 * notification instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Searches the definitions of the workflows published on the designer's workflow server for the
    /// text (the server's SearchWorkflowDefinitions) and lists the workflows found in the designer's
    /// workflow listing; no text lists every published workflow again.
    /// </summary>
    public class SearchWorkflowDefinitionsAction : DesignerAction
    {
        private readonly string query;

        public SearchWorkflowDefinitionsAction(string query)
        {
            this.query = query;
        }

        protected override DesignerNotification Execute()
        {
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    List<PublishedWorkflow> workflows = connection.Database.GetPublishedWorkflows();
                    // A null or empty query skips the search, so the full list is returned.
                    if (!string.IsNullOrEmpty(this.query))
                    {
                        OperationCommand command = new OperationCommand(KnownOperation.SearchWorkflowDefinitions);
                        command.SetParameter("Value", this.query);
                        OperationResult result = connection.ExecuteCommand(command);
                        // Single throws unless exactly one result set is downloaded, and the catch
                        // below turns that into an error report.
                        FSEWorkflowDefintionSearchResults found = connection.TransferItems<FSEWorkflowDefintionSearchResults>(new ItemData { TransferId = result.PendingDownload.Value }).Single();
                        // A set makes each workflow's check a constant-time lookup, and FindAll
                        // keeps the listing's order.
                        HashSet<int> ids = new HashSet<int>(found.Results.Select(definition => definition.Id));
                        workflows = workflows.FindAll(workflow => ids.Contains(workflow.Id));
                    }
                    return new UpdateWorkflowListingNotification(workflows, null);
                }
            }
            catch (Exception ex)
            {
                return DesignerNotification.ReportError(ex);
            }
        }
    }
}
