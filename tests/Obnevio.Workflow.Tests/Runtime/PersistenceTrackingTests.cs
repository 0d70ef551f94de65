using System;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A run through RuntimeHost leaves its rows in the workflow database: the state of the instance while it
    // waits for its task, its row once it has ended.
    public class PersistenceTrackingTests
    {
        [Fact]
        public void WaitingInstanceIsPersistedAndItsRunIsTracked()
        {
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                int workflowId = server.Publish("Waiting" + DateTime.UtcNow.Ticks, FlakyModule.Workflow(1, 1));
                byte[] saved = null;
                server.GetWorkflowRuntime(workflowId).WorkflowUnloaded += (s, e) =>
                    saved = saved ?? new PersistenceDBHelper(true).RetrieveInstanceState(e.WorkflowInstance.InstanceId, workflowId);
                Guid instanceId = server.Run(workflowId).WorkflowInstance.InstanceId;

                Assert.NotEmpty(saved);
                PersistedInstanceData row = Assert.Single(new PersistenceDBHelper(true).GetAllInstanceData(workflowId));
                Assert.Equal(instanceId.ToString(), row.InstanceId);
                Assert.True(row.Unlocked);
                Assert.Equal(1, row.Version);
            }
        }
    }
}
