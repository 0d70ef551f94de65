/*
 * Runs a published workflow through Server and checks what it leaves in the workflow database.
 * While the instance waits, it is unloaded with its state saved. Once it ends, no instance data
 * remains, and the tracking tables hold every activity as ended plus the completed status. The
 * saved state is captured in a WorkflowUnloaded handler registered before Run, since it is checked
 * only after Run returns.
 */
using System;
using System.Data.Common;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A run through RuntimeHost leaves its rows in the workflow database: the state of the instance while it
    // waits for its task (none once it has ended), and its tracking (instance, status, activities).
    public class PersistenceTrackingTests
    {
        [Fact]
        public void WaitingInstanceIsPersistedAndItsRunIsTracked()
        {
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                // The Ticks suffix gives a name not published before, so repeated runs each
                // publish a new workflow.
                int workflowId = server.Publish("Waiting" + DateTime.UtcNow.Ticks, FlakyModule.Workflow(1, 1));
                byte[] saved = null;
                // Only the first unload's state is kept, because ?? skips the database read once
                // saved is set.
                server.GetWorkflowRuntime(workflowId).WorkflowUnloaded += (s, e) =>
                    saved = saved ?? new PersistenceDBHelper(true).RetrieveInstanceState(e.WorkflowInstance.InstanceId, workflowId);
                Guid instanceId = server.Run(workflowId).WorkflowInstance.InstanceId;

                Assert.NotEmpty(saved);
                // After the run has ended, no instance data is left for this workflow.
                Assert.Empty(new PersistenceDBHelper(true).GetAllInstanceData(workflowId));

                using (DbHelper helper = new DbHelper())
                using (DbConnection connection = helper.CreateSqlConnection())
                using (DbCommand command = connection.CreateCommand())
                {
                    // string_agg joins "name/ended" for each activity in activity_id order, then
                    // appends a space and the status. PostgreSQL renders the boolean as true or
                    // false when concatenated, and version = 1 limits the query to that tracking
                    // version.
                    command.CommandText = "select string_agg(a.activity_name || '/' || (a.end_time is not null), ',' order by a.activity_id) || ' ' || s.status " +
                        "from search_instance i join search_status s using (search_id) join search_activity a using (search_id) " +
                        "where i.instance_id = @instance_id and i.workflow_id = @workflow_id and i.version = 1 group by s.status";
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                    CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                    // Both activities must show an end time, followed by Completed's integer
                    // value, e.g. "Workflow/true,Flaky/true " plus that number.
                    Assert.Equal("Workflow/true,Flaky/true " + (int)WorkflowStatusProxy.Completed, CommandExecutor.ExecuteScalar(command, true));
                }
            }
        }
    }
}
