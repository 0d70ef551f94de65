using System;
using System.Collections.Generic;
using Obnevio.Workflow;
using Obnevio.Workflow.Database;
using System.Data.Common;
using Obnevio.Workflow.Utilities;

namespace Obnevio.Workflow.Runtime
{
    internal class RuntimeDBHelper : DbHelper
    {
        #region Constructors

        public RuntimeDBHelper()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the version of a particular workflow instance if it exists.
        /// </summary>
        /// <param name="instanceID">Id of the workflow instance to update the version of.</param>
        /// <param name="version">New version of the instance.</param>
        public void UpdateWorkflowInstanceVersion(Guid instanceID, int version)
        {
            WfLog.Trace("Updating version of workflow instance {0} to {1}.", instanceID, version);

            // Uses the search connection rather than the main one. Failures are not thrown, so a
            // missing instance or a database error goes unnoticed.
            using (DbConnection connection = CreateSearchSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildUpdateWorkflowSearchInstanceVersionCommand(command);
                CommandBuilder.AddParameterValue(command, "version", version);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceID);
                CommandExecutor.ExecuteNonQuery(command, /* throwOnError */ false);
            }
        }

        /// <summary>
        /// Returns true if at least one instance of the specified type exists and does not have state Terminated, Suspended or Finished.
        /// </summary>
        /// <param name="workflowId">Type of the workflow to obtain the executing instances for.</param>
        public bool IsInstanceRunning(int workflowId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetDoesWorkflowHaveRunningInstancesQuery(command);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);

                // The query's filtering is trusted; any returned row counts as running.
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, false))
                {
                    return reader.Read();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when nothing is executing; each entry is the first column of a
        /// row.
        /// </summary>
        internal List<string> GetExecutingActivities(Guid instanceId)
        {
            List<string> executingActivites = new List<string>();

            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildRetrieveExecutingActivitiesCommand(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                // Unlike the version update, reader calls here pass true for the second argument.
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, /** Verbose */ true))
                {
                    while (reader.Read())
                    {
                        string activeId = CommandReader.GetReaderString(reader, 0);
                        executingActivites.Add(activeId);
                    }
                }
            }
            return executingActivites;
        }


        /// <summary>
        /// Gets the name of a workflow by id.
        /// </summary>
        /// <param name="workflowId">Id of the workflow to retrieve for.</param>
        public string GetWorkflowSafeName(int workflowId)
        {
            WfLog.TraceDatabase("Retrieving workflow name for workflow id: {0}", workflowId);

            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetWorkflowNameFromIdCommand(command);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, /* verbose */ true))
                {
                    if (reader.Read())
                    {
                        return CommandReader.GetReaderString(reader, 0);
                    }
                }
            }

            // Returns null when no workflow has this id.
            return null;
        }

        /// <summary>
        /// Gets the display name of a workflow by id.
        /// </summary>
        /// <param name="workflowId">Id of the workflow to retrieve for.</param>
        public string GetWorkflowDisplayName(int workflowId)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetWorkflowDisplayNameFromIdCommand(command);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, /* verbose */ true))
                {
                    if (reader.Read())
                    {
                        return CommandReader.GetReaderString(reader, 0);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Obtains the id of a workflow by its name.
        /// </summary>
        /// <param name="workflowName">Name of the workflow to obtain the id for.</param>
        /// <returns>workflowId of the specified workflow or 0 if no such workflow exists.</returns>
        public int GetWorkflowId(string workflowName)
        {
            // Standardize the workflow name format
            workflowName = WorkflowUtil.StandardizeWorkflowName(workflowName);
            WfLog.TraceDatabase("Retrieving workflow type for workflow name: {0}", workflowName);

            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetWorkflowIdFromNameCommand(command);
                CommandBuilder.AddParameterValue(command, "workflow_name", workflowName);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, /* verbose */ true))
                {
                    if (reader.Read())
                    {
                        return CommandReader.GetReaderInt32(reader, 0);
                    }
                }
            }

            // Zero means not found, so callers cannot tell this apart from a real id of 0.
            return 0;
        }

        #endregion
    }
}
