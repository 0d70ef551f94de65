/*
 * Runs small workflows of the library's activities on a WorkflowRuntime and checks their effects:
 * formulas feeding tokens, conditional branches and a bounded while loop, a routing decision,
 * entry deletion, link creation and email over SMTP. Static fields carry results out:
 * TokenProbe.Seen and Counter.Runs are reset before a run and read after it. The workflow classes
 * read ProfileId, ProfileName, Linking.Target and Mail.Server when the runtime builds them, so
 * those fields must be set before the run starts. Tests that touch the repository first register a
 * connection profile as a server external object, create a task subsystem for the workflowTasks
 * section, and tell the server that the runtime has started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using RepoServer = Obnevio.RepositoryServer.Server;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.CreateLink;
using Obnevio.Workflow.Activities.CreateLink.Runtime;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.Activities.Email.Runtime;
using Obnevio.Workflow.Activities.Formula;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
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
            /// <summary>
            /// Static and shared by every probe and run; a later probe overwrites it, and tests
            /// reset it to null so they can check that a probe never ran.
            /// </summary>
            public static string Seen;

            public string Text { get; set; }

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                // Token references in Text are replaced with the values the token service holds at
                // this point of the workflow.
                Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, this.Text);
                return ActivityExecutionStatus.Closed;
            }
        }

        /// <summary>
        /// Arguments come in pairs of name and expression; each token is read back with the
        /// activity's name as prefix, so Total becomes %(Formula_Total).
        /// </summary>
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
                // Expected 42||n=84: 6 * 7 gives 42, the incomplete 1 + leaves Bad empty, and
                // Label joins n= with 42 * 2 = 84.
                this.Activities.Add(new TokenProbe { Name = "Probe", Text = "%(Formula_Total)|%(Formula_Bad)|%(Formula_Label)" });
            }
        }

        private static Exception Run(WorkflowRuntime runtime, Type flow, Dictionary<string, object> parameters)
        {
            // Set only by the terminated handler, so a null result means the workflow completed.
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // Each call adds handlers that outlive its wait, so every workflow here runs on a
                // runtime of its own.
                runtime.WorkflowCompleted += (s, e) => done.Set();
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                runtime.CreateWorkflow(flow, parameters).Start();
                // Fails if neither completion nor termination arrives within 30 seconds.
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

        /// <summary>
        /// One profile id and name per test process; the ticks in the name give each process its
        /// own repository.
        /// </summary>
        public static readonly Guid ProfileId = Guid.NewGuid();
        public static readonly string ProfileName = "Acts" + DateTime.UtcNow.Ticks;

        private static ConditionalSequenceActivity Branch(string name, string namePrefix, Activity child)
        {
            // Conjunction true requires every entry condition to hold; the only one here is that
            // the entry's name starts with namePrefix.
            CompositeConditionEx condition = new CompositeConditionEx { Conjunction = true };
            condition.EntryConditions.Add(new EntryNameCondition { Operator = EntryConditionOperator.StartsWith, Value = namePrefix });
            ConditionalSequenceActivity branch = new ConditionalSequenceActivity { Name = name };
            // The condition is attached to the branch and evaluated through the profile named by
            // ProfileId.
            branch.SetValue(WorkflowActivityCondition.ConditionProperty, new WorkflowActivityCondition { Condition = condition, ProfileId = ProfileId });
            branch.Activities.Add(child);
            return branch;
        }

        public class Cleanup : SequenceActivity
        {
            public Cleanup()
            {
                this.Name = "Cleanup";
                // The collection on the root maps ProfileId to ProfileName, the name under which
                // the tests register the connection profile.
                this.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = ProfileName, ProfileId = ProfileId } });
                this.Activities.Add(Formula("Prefix", "\"Inv\""));
                // The starting entry is Invoice 7, so this branch is skipped and Seen stays null.
                this.Activities.Add(Branch("IsReceipt", "Rec", new TokenProbe { Name = "Probe", Text = "receipt" }));
                // The condition's value is a token, resolved before the condition's task evaluates it.
                this.Activities.Add(Branch("IsInvoice", "%(Formula_Prefix)", new DeleteEntryTaskActivity { Name = "Delete", ProfileId = ProfileId, Options = new DeleteEntryOptions() }));
            }

            /// <summary>
            /// Backs the StartingEntry parameter the tests pass to CreateWorkflow.
            /// </summary>
            public EntryInformation82 StartingEntry
            {
                get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
                set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
            }
        }

        public class Counter : Activity
        {
            public static int Runs;

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                Runs++;
                return ActivityExecutionStatus.Closed;
            }
        }

        // The loop's condition holds every time; its own limit of 3 passes ends it.
        public class Loop : Cleanup
        {
            public Loop()
            {
                // Drops the formula and branches that Cleanup's constructor added, but keeps its
                // profile collection and StartingEntry.
                this.Activities.Clear();
                CompositeConditionEx condition = new CompositeConditionEx { Conjunction = true };
                condition.EntryConditions.Add(new EntryNameCondition { Operator = EntryConditionOperator.StartsWith, Value = "Inv" });
                WhileLoopActivity loop = new WhileLoopActivity { Name = "Loop", Condition = new WorkflowActivityCondition { Condition = condition, ProfileId = ProfileId } };
                // The condition holds on every pass for Invoice 7, so only the limit, given as the
                // text 3, can end the loop.
                loop.Options = new WhileLoopOptions { LoopWhileTrue = true, MaxIterationsEnabled = true, MaxIterations = "3" };
                loop.Activities.Add(new Counter { Name = "Count" });
                this.Activities.Add(loop);
            }
        }

        [Fact]
        public void ConditionsChooseTheBranchAndEndTheLoop()
        {
            // Created on first use and found by name afterwards.
            var repository = Repository();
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
                // Identifies the invoice by path, id, repository name and host.
                EntryInformation82 start = new EntryInformation82("\\Inbox\\Invoice 7", invoice.Id, repository.Name, "localhost", Guid.NewGuid());

                Counter.Runs = 0;
                using (WorkflowRuntime loopRuntime = new WorkflowRuntime())
                {
                    server.NotifyRuntimeStarted(loopRuntime);
                    Assert.Null(Run(loopRuntime, typeof(Loop), new Dictionary<string, object> { { "StartingEntry", start } }));
                }
                // Exactly three passes show that the limit ended the loop.
                Assert.Equal(3, Counter.Runs);

                // Prefix becomes Inv, so IsInvoice holds and deletes the entry while IsReceipt is
                // skipped; both effects are checked after the server and runtime are disposed.
                Assert.Null(Run(runtime, typeof(Cleanup), new Dictionary<string, object> { { "StartingEntry", start } }));
            }
            Assert.Null(repository.FindEntry(invoice.Id));
            Assert.Null(TokenProbe.Seen);
        }

        // A branch whose condition holds runs each of its steps in turn.
        public class TwoSteps : Cleanup
        {
            public TwoSteps()
            {
                this.Activities.Clear();
                // Both counters are steps of the one branch, so the fact expects 2.
                ConditionalSequenceActivity branch = Branch("IsInvoice", "Inv", new Counter { Name = "First" });
                branch.Activities.Add(new Counter { Name = "Second" });
                this.Activities.Add(branch);
            }
        }

        [Fact]
        public void ABranchRunsAllItsSteps()
        {
            Assert.Equal(2, CounterRunsOnANewInvoice("Invoice 9", typeof(TwoSteps)));
        }

        // A routing decision whose first branch has no condition runs that branch and closes with it.
        public class Route : SequenceActivity
        {
            public Route()
            {
                this.Name = "Route";
                SequenceActivity otherwise = new SequenceActivity { Name = "Otherwise" };
                otherwise.Activities.Add(new Counter { Name = "Count" });
                // The decision's only branch is a plain sequence with no condition attached.
                RoutingDecisionActivity decision = new RoutingDecisionActivity { Name = "Decision" };
                decision.Activities.Add(otherwise);
                this.Activities.Add(decision);
            }
        }

        [Fact]
        public void ABranchWithoutConditionEndsTheDecision()
        {
            Counter.Runs = 0;
            using (WorkflowRuntime runtime = new WorkflowRuntime())
                Assert.Null(Run(runtime, typeof(Route), new Dictionary<string, object>()));
            Assert.Equal(1, Counter.Runs);
        }

        // The same loop counting its passes from 1: its limit of 3 still gives 3 passes.
        public class OneBasedLoop : Loop
        {
            public OneBasedLoop()
            {
                ((WhileLoopActivity)this.Activities[0]).Options.OneBasedIteration = true;
            }
        }

        [Fact]
        public void AOneBasedLoopRunsAsManyPassesAsItsLimit()
        {
            Assert.Equal(3, CounterRunsOnANewInvoice("Invoice 10", typeof(OneBasedLoop)));
        }

        // Runs the workflow on a new document of the profile's repository, through the workflow server's services, and gives how often its Counters ran.
        private static int CounterRunsOnANewInvoice(string name, Type workflow)
        {
            // Each call creates a new document in the shared repository, so tests must pass
            // distinct names.
            var repository = Repository();
            var invoice = repository.Create(null, repository.Root, name, EntryKind.Document, false);
            ConnectionProfile profile = new ConnectionProfile(ProfileName, "localhost", repository.Name, "admin", "secret");

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                server.NotifyRuntimeStarted(runtime);
                Counter.Runs = 0;
                // The entry's path is its name under the root.
                EntryInformation82 start = new EntryInformation82("\\" + name, invoice.Id, repository.Name, "localhost", Guid.NewGuid());
                Assert.Null(Run(runtime, workflow, new Dictionary<string, object> { { "StartingEntry", start } }));
            }
            return Counter.Runs;
        }

        // The repository of the workflows' profile, one for all the tests of the class (a profile name stands for one repository).
        private static Obnevio.RepositoryServer.Repository Repository()
        {
            RepoServer server = RepoServer.Open("localhost");
            // Keyed on ProfileName, so every fact in the process gets the same repository.
            return server.Repositories.FirstOrDefault(r => r.Name == ProfileName) ?? server.CreateRepository(ProfileName, "admin", "secret");
        }

        // Links the starting entry (source) to the entry in the link activity's first entry slot (target).
        public class Linking : Cleanup
        {
            /// <summary>
            /// Read by the parameterless constructor the runtime calls, so it is set before the
            /// run.
            /// </summary>
            public static EntryInformation82 Target;

            public Linking()
            {
                this.Activities.Clear();
                CreateLinkActivityOptions options = new CreateLinkActivityOptions { SourceName = "Invoice", TargetName = "Receipt" };
                // The target is read from the entry property of slot 0, which the constructor sets
                // to Target.
                options.Targets.Add(new MultipleEntryTarget { TargetType = MultipleEntryTargetType.Entry, PropertyName = EntryInformation82.GetEntryPropertyName(0) });
                CreateLinkTaskActivity link = new CreateLinkTaskActivity { Name = "Link", ProfileId = ProfileId, Options = options };
                link.SetValue(EntryInformation82.GetEntryProperty(0), Target);
                this.Activities.Add(link);
            }
        }

        [Fact]
        public void CreateLinkLinksTheStartingEntryToTheBoundEntry()
        {
            var repository = Repository();
            var invoice = repository.Create(null, repository.Root, "Invoice 8", EntryKind.Document, false);
            var receipt = repository.Create(null, repository.Root, "Receipt 8", EntryKind.Document, false);
            // The link type's source and target names match SourceName and TargetName of the link
            // options.
            repository.LinkTypes.Add(new Obnevio.RepositoryServer.LinkType { Id = repository.NextId(), SourceName = "Invoice", TargetName = "Receipt" });
            ConnectionProfile profile = new ConnectionProfile(ProfileName, "localhost", repository.Name, "admin", "secret");
            Linking.Target = new EntryInformation82("\\Receipt 8", receipt.Id, repository.Name, "localhost", Guid.NewGuid());

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                server.NotifyRuntimeStarted(runtime);
                EntryInformation82 start = new EntryInformation82("\\Invoice 8", invoice.Id, repository.Name, "localhost", Guid.NewGuid());
                Assert.Null(Run(runtime, typeof(Linking), new Dictionary<string, object> { { "StartingEntry", start } }));
            }
            // Exactly one link must exist, from the invoice to the receipt.
            var created = Assert.Single(repository.Links);
            Assert.Equal(new[] { invoice.Id, receipt.Id }, new[] { created.SourceId, created.TargetId });
        }

        // Takes one message over SMTP on this machine and keeps what the client sent.
        private static string ReceiveOneMessage(TcpListener listener)
        {
            // Serves one client: a 220 greeting, 250 for each command, 354 after DATA until the
            // line holding only a dot, and 221 on QUIT, which ends the loop; every command and
            // message line is recorded.
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                StringBuilder received = new StringBuilder();
                writer.WriteLine("220 localhost");
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    received.AppendLine(line);
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        for (string data = reader.ReadLine(); data != "."; data = reader.ReadLine())
                            received.AppendLine(data);
                        writer.WriteLine("250 queued");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
                return received.ToString();
            }
        }

        // Mails the clerk through the workflow's mail server; the plain-text body takes the token value as it is.
        public class Mail : SequenceActivity
        {
            /// <summary>
            /// Read by the constructor, so it must hold the registered server's name before the
            /// workflow is created.
            /// </summary>
            public static string Server;

            public Mail()
            {
                this.Name = "Mail";
                EmailServerReference reference = new EmailServerReference { Name = Server };
                this.SetValue(EmailServerReferenceCollection.EmailServerCollectionProperty, new EmailServerReferenceCollection { reference });
                // The amount is the text <7>; the fact finds Paid <7> base64-encoded, unescaped,
                // in the message.
                this.Activities.Add(Formula("Amount", "\"<7>\""));
                Email email = new Email { Subject = "Invoice 7", Body = "Paid %(Formula_Amount)", ServerReference = reference.InternalId, TextOnlyBodyFormat = true };
                email.ToAddresses.Add("clerk@example.com");
                this.Activities.Add(new EmailActivity { Name = "Send", Email = email });
            }
        }

        [Fact]
        public void EmailActivitySendsThroughTheWorkflowsServerOverSmtp()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // the mail server's properties.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var mailServer = new EmailServerProperties { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, SendTimeout = 10000, FromAddress = "workflow@example.com" };
            StringBuilder xml = new StringBuilder();
            // The mail server's properties become the XML value of the external object.
            using (var writer = System.Xml.XmlWriter.Create(xml))
                mailServer.WriteXml(writer, null);
            string serverName = "Mail" + DateTime.UtcNow.Ticks;
            Mail.Server = serverName;

            TaskDatabaseSubsystem subsystem = new TaskDatabaseSubsystem();
            subsystem.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(subsystem))
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = serverName, Type = WorkflowExternalObjectType.EmailServer, Value = xml.ToString() });
                server.NotifyRuntimeStarted(runtime);
                // The listener accepts on a pool task while the workflow sends.
                var received = System.Threading.Tasks.Task.Run(() => ReceiveOneMessage(listener));
                Assert.Null(Run(runtime, typeof(Mail), null));

                Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
                string message = received.Result;
                Assert.Contains("RCPT TO:<clerk@example.com>", message);
                Assert.Contains("Subject: Invoice 7", message);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Paid <7>")), message);
            }
            listener.Stop();

            // A server that the workflow server does not know is a critical error, not a send.
            var options = new EmailTaskOptions { EmailServerName = "Unknown" + serverName };
            using (new Runtime.Server())
            using (TaskRuntime tasks = new TaskRuntime("mail", 1))
            {
                // The executor runs on a task runtime of its own; the name in the options was
                // never registered as an email server.
                tasks.AddExecutor("Email", new EmailTaskExecutor(), 0, TimeSpan.Zero);
                ExecuteTaskResult result = tasks.Execute(new TaskRequest { TaskType = "Email", ExecuteOptions = new ExecuteTaskOptions(), TaskOptions = options });
                // The result must carry a critical error with the EmailServerNotFound code.
                Assert.Equal(WFErr.EmailServerNotFound, Assert.IsType<ObnevioException>(((TaskResult)result.DirectExecuteResults).CriticalError).ErrorCode);
            }
        }
    }
}
