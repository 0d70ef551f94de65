using System;
using System.Data.Common;
using System.Workflow.ComponentModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Entry = Obnevio.RepositoryServer.Entry;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // A workflow made in the designer as a business process (its options on the root: the repository's process and
    // profile, a custom instance name, a starting milestone, an entity in the repository linked to the starting entry)
    // with an entity step around an update, published through the server and started on an entry: the process
    // instance is recorded in the repository and the workflow database under the resolved name with the starting
    // milestone and the workflow's id, the update sets its status, the step is recorded with its resolved instructions
    // and closed, and the instance is ended.
    public class BusinessProcessRunTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The tokens of the process, the repository's process entity (name, process, linked to the entry, ended), and the recorded instance (name, status, workflow, ended) and step (name, instructions, ended).</summary>
            public string[] RunProcess()
            {
                using (DesignedRun run = new DesignedRun(19720))
                {
                    Entry entry = run.Repository.Create(null, run.Repository.Root, "Order", EntryKind.Document, false);
                    ConnectionProfile profile = new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret");
                    int processId;
                    // The repository's process of the workflow, as the designer makes it for the workflow's starting rule.
                    using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
                    using (LFBusinessProcessDatabase processes = connection.Repository.GetBusinessProcessDatabase())
                    {
                        LFBusinessProcess process = processes.CreateBusinessProcess();
                        process.Name = run.Name;
                        process.Create();
                        processId = process.Id;
                    }
                    UpdateEntityActivityProxy approve = new UpdateEntityActivityProxy { DisplayName = "Approve" };
                    approve.Options.SetStatus = true;
                    approve.Options.Status = "Approved %(StartingInstanceName)";
                    EntityStepActivityProxy review = new EntityStepActivityProxy { DisplayName = "Review" };
                    review.Instructions = new EntityStepIntructionOptions("Check %(StartingInstanceName)", string.Empty, string.Empty);
                    LfSequentialWorkflowProxy designed = run.Design(review);
                    review.AddChild(approve);
                    designed.BusinessProcessOptions = new WorkflowBusinessProcessOptions
                    {
                        Enabled = true, ConnectionProfileId = run.Profile.ProfileId.ToString(), LfProcessId = processId, CustomInstanceName = "Order/17", StartingMilestone = "Open",
                        Flags = WorkflowBusinessProcessFlags.CustomInstanceName | WorkflowBusinessProcessFlags.SetStartingMilestone | WorkflowBusinessProcessFlags.CreateEntityFlag
                            | WorkflowBusinessProcessFlags.LinkInstanceToEntry | WorkflowBusinessProcessFlags.ShareConnection | WorkflowBusinessProcessFlags.PropertyValuesRequireConnection,
                    };
                    System.Workflow.Runtime.WorkflowCompletedEventArgs completed = run.Complete(designed, entry);
                    Activity root = completed.WorkflowDefinition;
                    string tokens = WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(StartingInstanceName)|%(StartingStatus)");
                    string recorded;
                    using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
                    using (LFBusinessProcessDatabase processes = connection.Repository.GetBusinessProcessDatabase())
                    using (LFBusinessProcessEntity entity = processes.LookupEntityByID(Convert.ToInt64(WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(ProcessID)"))))
                        recorded = string.Join("|", entity.Name, entity.BusinessProcessId == processId, string.Join(",", entity.AssociatedEntryIds) == entry.Id.ToString(), entity.EndDate != null);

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
                    BusinessProcessStepData step = Assert.Single(new BusinessProcessDBHelper().GetInstanceSteps(instance.Id, true));
                    return new[]
                    {
                        tokens, recorded, instance.InstanceName, instance.Status, (instance.WorkflowId == ServerApplication.Instance.GetWorkflowId(run.Name)).ToString(), (instance.EndDate != null).ToString(),
                        step.Name, step.Instructions, (step.EndDate != null).ToString(),
                    };
                }
            }
        }

        [Fact]
        public void DesignedProcessRecordsItsInstanceAndStep()
        {
            Assert.Equal(new[] { "Order-17|Open", "Order-17|True|True|True", "Order-17", "Approved Order-17", "True", "True", "Review", "Check Order-17", "True" },
                ManagementHost.InServerDomain<IsolatedRun>("Process").RunProcess());
        }
    }
}
