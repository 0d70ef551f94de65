using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Operations.Workflow.OperationHelpers;
using Obnevio.Workflow.Runtime;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // A direct start of a business process on an entry, checked as the direct start checks it after its licence check (which
    // refuses it here): the client rule's entry filter (template Invoice, in the folder Bills) against the entry as the
    // repository lists it. A matching document goes on; one without the template is refused with error 745, which names it.
    public class ClientRuleCheckTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] Check()
            {
                using (DesignedRun run = new DesignedRun(25301))
                {
                    var bills = run.Repository.Create(null, run.Repository.Root, "Bills", EntryKind.Folder, false);
                    var invoice = run.Repository.Create(null, bills, "Bill 7", EntryKind.Document, false);
                    run.Repository.SetTemplate(null, invoice, run.Repository.AddTemplate("Invoice").Id);
                    var plain = run.Repository.Create(null, bills, "Bill 8", EntryKind.Document, false);
                    int workflowId = run.Publish(run.Design());
                    WorkflowApplication.Default.Registration = run.Registration;
                    // The business process's rule on the server, and the workflow's options: its profile, its entry filter rechecked.
                    StartingRule rule;
                    using (var connection = WorkflowConnection.CreateDefaultConnection())
                        rule = connection.Database.GetPublishedWorkflow(run.Name, true).ConstructNewStartingRule(StartingRuleType.BusinessProcess);
                    rule.Name = run.Name;
                    rule.RuleValue = new ClientStartingRuleDocument { StartingInstructionsDocument = "<StartInstructions Active=\"true\"><EntryFilters>"
                        + "<Composite Conjunction=\"true\" Negated=\"false\"><Condition Type=\"Template\" Operator=\"Equals\" Value=\"Invoice\" />"
                        + "<Condition Type=\"Parent\" Operator=\"Equals\" Value=\"Bills\" /></Composite></EntryFilters></StartInstructions>" }.SaveXml();
                    rule.Create();
                    ServerApplication.GetOptions().SetWorkflowOption(workflowId, WorkflowServerOptionType.BusinessProcessProfile,
                        new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret").ToXML());
                    ServerApplication.GetOptions().SetWorkflowOption(workflowId, WorkflowServerOptionType.RecheckClientRuleRequirementsFilter, true);
                    var results = new List<string>();
                    foreach (var entry in new[] { invoice, plain })
                    {
                        // As a client starts a business process directly on the entry: "$BP", its starting entry and initiator.
                        var parameters = new Dictionary<string, object> { { "$BP", true }, { "LfUser", "admin" } };
                        new StartingEntry(entry.Id, run.Repository.PathOf(entry), entry.Guid, run.Name, "localhost").AddTo(parameters);
                        var context = new StartWorkflowDirectlyContext(null, new WorkflowCreationDetails(workflowId, "Client", parameters) { WorkflowName = run.Name });
                        context.Initialize(ServerApplication.GetOptions());
                        var check = new ClientRuleRequirementsCheck();
                        try
                        {
                            check.Initialize(context);
                            check.Run();
                            results.Add("goes on");
                        }
                        catch (Exception error)
                        {
                            results.Add(error.Message);
                        }
                    }
                    return results.ToArray();
                }
            }
        }

        [Fact]
        public void AStartingEntryIsCheckedAgainstTheClientRule()
        {
            string[] results = ManagementHost.InServerDomain<IsolatedRun>("ClientRule").Check();
            Assert.Equal(new[] { "goes on", "Error message of: The entry Bill 8 does not meet the filter requirements of the business process." }, results);
        }
    }
}
