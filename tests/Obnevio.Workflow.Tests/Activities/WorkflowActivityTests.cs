using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using RepoServer = Obnevio.RepositoryServer.Server;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.Formula;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // Workflows of 001's activities run by the workflow runtime, their tasks by the task runtime of the
    // workflowTasks section, the repository's entries on the repository stand-in.
    public class WorkflowActivityTests
    {
        // Keeps the token values the workflow has when it reaches it.
        public class TokenProbe : Activity
        {
            public static string Seen;

            public string Text { get; set; }

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, this.Text);
                return ActivityExecutionStatus.Closed;
            }
        }

        private static FormulaActivity Formula(params string[] nameAndExpression)
        {
            FormulaActivityOptions options = new FormulaActivityOptions();
            for (int i = 0; i < nameAndExpression.Length; i += 2)
                options.FormulaTokenProxies.Add(new FormulaTokenProxy { TokenName = nameAndExpression[i], Expression = nameAndExpression[i + 1] });
            return new FormulaActivity { Name = "Formula", Options = options };
        }

        public class Calculation : SequenceActivity
        {
            public Calculation()
            {
                this.Name = "Calculation";
                // A formula that fails leaves its token empty and the later ones still run.
                this.Activities.Add(Formula("Total", "6 * 7", "Bad", "1 +", "Label", "\"n=\" & %(Formula_Total) * 2"));
                this.Activities.Add(new TokenProbe { Name = "Probe", Text = "%(Formula_Total)|%(Formula_Bad)|%(Formula_Label)" });
            }
        }

        private static Exception Run(WorkflowRuntime runtime, Type flow, Dictionary<string, object> parameters)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                runtime.WorkflowCompleted += (s, e) => done.Set();
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                runtime.CreateWorkflow(flow, parameters).Start();
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            }
            return error;
        }

        [Fact]
        public void FormulasSetTokensThatLaterFormulasRead()
        {
            using (WorkflowRuntime runtime = new WorkflowRuntime())
                Assert.Null(Run(runtime, typeof(Calculation), new Dictionary<string, object>()));
            Assert.Equal("42||n=84", TokenProbe.Seen);
        }

        public static readonly Guid ProfileId = Guid.NewGuid();
        public static readonly string ProfileName = "Acts" + DateTime.UtcNow.Ticks;

        private static ConditionalSequenceActivity Branch(string name, string namePrefix, Activity child)
        {
            CompositeConditionEx condition = new CompositeConditionEx { Conjunction = true };
            condition.EntryConditions.Add(new EntryNameCondition { Operator = EntryConditionOperator.StartsWith, Value = namePrefix });
            ConditionalSequenceActivity branch = new ConditionalSequenceActivity { Name = name };
            branch.SetValue(WorkflowActivityCondition.ConditionProperty, new WorkflowActivityCondition { Condition = condition, ProfileId = ProfileId });
            branch.Activities.Add(child);
            return branch;
        }

        public class Cleanup : SequenceActivity
        {
            public Cleanup()
            {
                this.Name = "Cleanup";
                this.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = ProfileName, ProfileId = ProfileId } });
                this.Activities.Add(Formula("Prefix", "\"Inv\""));
                this.Activities.Add(Branch("IsReceipt", "Rec", new TokenProbe { Name = "Probe", Text = "receipt" }));
                // The condition's value is a token, resolved before the condition's task evaluates it.
                this.Activities.Add(Branch("IsInvoice", "%(Formula_Prefix)", new DeleteEntryTaskActivity { Name = "Delete", ProfileId = ProfileId, Options = new DeleteEntryOptions() }));
            }

            public EntryInformation82 StartingEntry
            {
                get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
                set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
            }
        }

        [Fact]
        public void BranchWhoseConditionHoldsDeletesTheEntry()
        {
            var repository = RepoServer.Open("localhost").CreateRepository(ProfileName, "admin", "secret");
            var inbox = repository.Create(null, repository.Root, "Inbox", EntryKind.Folder, false);
            var invoice = repository.Create(null, inbox, "Invoice 7", EntryKind.Document, false);
            ConnectionProfile profile = new ConnectionProfile(ProfileName, "localhost", repository.Name, "admin", "secret");

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                server.NotifyRuntimeStarted(runtime);
                TokenProbe.Seen = null;
                EntryInformation82 start = new EntryInformation82("\\Inbox\\Invoice 7", invoice.Id, repository.Name, "localhost", Guid.NewGuid());

                Assert.Null(Run(runtime, typeof(Cleanup), new Dictionary<string, object> { { "StartingEntry", start } }));
            }
            Assert.Null(repository.FindEntry(invoice.Id));
            Assert.Null(TokenProbe.Seen);
        }
    }
}
