using System;
using System.Data.Common;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // A published business process (a root sequence with an entity step around an update) runs through RuntimeHost: its create task records
    // the instance under the resolved custom name with the starting milestone and the workflow's id and sets the process
    // tokens, the update's task sets the status, the entity step's tasks open and close its step, and the sequence's close
    // task ends the instance.
    public class RootSequenceRunTests
    {
        [Fact]
        public void RootSequenceRecordsItsProcessInstance()
        {
            Guid profileId = Guid.NewGuid();
            string profileName = "Process" + DateTime.UtcNow.Ticks;
            Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(profileName, "admin", "secret");
            SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow", UserDefinedParameters = new WorkflowUserParameters() };
            workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = profileName, ProfileId = profileId } });
            workflow.SetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty, new WorkflowBusinessProcessOptions
            {
                Enabled = true, ConnectionProfileId = profileId.ToString(), CustomInstanceName = "Order/%(Order)", StartingMilestone = "Open",
                Flags = WorkflowBusinessProcessFlags.CustomInstanceName | WorkflowBusinessProcessFlags.SetStartingMilestone,
            });
            CreateTokenOptions order = new CreateTokenOptions();
            order.CreateTokens.Add(new CreateTokenInformation("Order", new[] { "17" }, false, Guid.NewGuid()));
            workflow.Activities.Add(new CreateTokenActivity { Name = "NewOrder", Options = order });
            BusinessProcessRootSequence process = new BusinessProcessRootSequence { Name = "Process" };
            EntityStepActivityOptions step = new EntityStepActivityOptions();
            step.ReportingOptions.StepName = "Review";
            step.Instructions.Instructions = "Check order %(Order)";
            // The update runs as the step's substep; a step runs one child, a container where the designer publishes several.
            EntityStepActivity review = new EntityStepActivity { Name = "Review", ProfileId = profileId, Options = step };
            review.Activities.Add(new UpdateEntityActivity { Name = "Approve", ProfileId = profileId, Options = new UpdateEntityActivityOptions { SetStatus = true, Status = "Approved %(Order)" } });
            process.Activities.Add(review);
            workflow.Activities.Add(process);
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = profileName, Type = WorkflowExternalObjectType.ConnectionProfile,
                    Value = new ConnectionProfile(profileName, "localhost", profileName, "admin", "secret").ToXML() });
                int workflowId = server.Publish(profileName, workflow);
                WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId));
                Activity root = completed.WorkflowDefinition;
                Assert.Equal("Order-17|Open", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(StartingInstanceName)|%(StartingStatus)"));

                long searchId;
                using (DbHelper helper = new DbHelper())
                using (DbConnection connection = helper.CreateSqlConnection())
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "select search_id from search_instance where instance_id = @instance_id";
                    CommandBuilder.AddParameterValue(command, "instance_id", completed.WorkflowInstance.InstanceId);
                    searchId = Convert.ToInt64(CommandExecutor.ExecuteScalar(command, true));
                }
                var instance = new BusinessProcessDBHelper().GetInstance(searchId, true);
                Assert.Equal("Order-17", instance.InstanceName);
                Assert.Equal("Approved 17", instance.Status);
                Assert.Equal(workflowId, instance.WorkflowId);
                Assert.NotNull(instance.EndDate);
                // The entity step is recorded with its resolved instructions and closed when its substep has run.
                BusinessProcessStepData recorded = Assert.Single(new BusinessProcessDBHelper().GetInstanceSteps(instance.Id, true));
                Assert.Equal(new object[] { "Review", "Check order 17" }, new object[] { recorded.Name, recorded.Instructions });
                Assert.NotNull(recorded.EndDate);
            }
        }
    }
}
