using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Conditions.Proxies;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // Activities made in the designer (conditional sequences and a repeat loop whose conditions come from their own
    // factory, token activities inside them) are published through the server; at runtime the conditions decide, on the
    // starting entry read through the workflow's profile, which sequence makes its token and how often the loop runs.
    public class ConditionPublishTests
    {
        private static readonly Guid ProfileId = Guid.NewGuid();

        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The lane token after the run, and the output parameters tracked for the instance.</summary>
            public string[] DecideOnTheEntry()
            {
                using (DesignedRun run = new DesignedRun(19104))
                {
                    var entry = run.Repository.Create(null, run.Repository.Root, "Pen order", EntryKind.Document, false);
                    // A wait whose condition already holds on the entry lets the run go on at once.
                    WaitForEntryChangedActivityProxy wait = new WaitForEntryChangedActivityProxy { DisplayName = "Arrived", ProfileId = run.Profile.ProfileId };
                    wait.Condition = ((IConditionExFactory)wait).CreateRootCondition();
                    wait.Condition.EntryConditions.Add(Condition(wait, EntryConditionOperator.EndsWith, "order"));
                    LfSequentialWorkflowProxy designed = run.Design(wait, Sequence(run, "Pens", "Pen"), Sequence(run, "Rush", "Rush"));
                    designed.Parameters = new ParameterCollection(new[] { new WorkflowParameter("Lane", new[] { "%(Lane)" }, false, TokenMetaTypes.String, false) }, false);
                    WorkflowCompletedEventArgs completed = run.Complete(designed, entry);
                    Activity root = completed.WorkflowDefinition;
                    using (DbHelper helper = new DbHelper())
                    using (DbConnection connection = helper.CreateSqlConnection())
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "select p.parameters from search_parameters_log p join search_instance_log i using (search_id) where i.instance_id = @instance_id and p.direction = 1";
                        CommandBuilder.AddParameterValue(command, "instance_id", completed.WorkflowInstance.InstanceId);
                        return new[] { WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Lane)"), Convert.ToString(CommandExecutor.ExecuteScalar(command, true)) };
                    }
                }
            }

            /// <summary>The branches that ran (each adds its name to Lane) on a one-page pdf of the customer Acme, Match, on a document with none of these, Plain,
            /// and on a shortcut to Match.</summary>
            public string[] DecideOnTheDocument()
            {
                using (DesignedRun run = new DesignedRun(19604))
                {
                    run.Repository.AddField("Customer", 1);
                    var match = run.Repository.Create(null, run.Repository.Root, "Match", EntryKind.Document, false);
                    match.Extension = "pdf";
                    match.MimeType = "application/pdf";
                    match.Pages.Add(new Obnevio.RepositoryServer.Page());
                    run.Repository.SetField(null, match, "Customer", new[] { "Acme" });
                    var plain = run.Repository.Create(null, run.Repository.Root, "Plain", EntryKind.Document, false);
                    var shortcut = run.Repository.Create(null, run.Repository.Root, "To Match", EntryKind.Shortcut, false, targetId: match.Id);
                    ConditionalSequenceActivityProxy acme = Sequence(run, "Acme", "Acme", typeof(EntryFieldConditionProxy), EntryConditionOperator.Equals);
                    ((EntryFieldConditionProxy)acme.Condition.EntryConditions[0]).FieldName = "Customer";
                    LfSequentialWorkflowProxy designed = run.Design(Sequence(run, "Pdf", "pdf", typeof(DocExtensionConditionProxy), EntryConditionOperator.Equals),
                        Sequence(run, "Paged", "0", typeof(DocPageCountConditionProxy), EntryConditionOperator.GreaterThan), acme);
                    return new[] { match, plain, shortcut }.Select(entry => run.Complete(designed, entry).WorkflowDefinition)
                        .Select(root => WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Lane)")).ToArray();
                }
            }

            /// <summary>The token the loop's body added to in each pass, for a loop its limit ends and one its condition ends (and that entry's name).</summary>
            public string[] RepeatWhileTheEntryMatches()
            {
                using (DesignedRun run = new DesignedRun(19105))
                {
                    var entry = run.Repository.Create(null, run.Repository.Root, "Pen order", EntryKind.Document, false);
                    WhileLoopActivityProxy loop = new WhileLoopActivityProxy { DisplayName = "Loop", ProfileId = run.Profile.ProfileId };
                    loop.Condition = ((IConditionExFactory)loop).CreateRootCondition();
                    loop.Condition.EntryConditions.Add(Condition(loop, EntryConditionOperator.StartsWith, "Pen"));
                    loop.Options = new WhileLoopOptions { LoopWhileTrue = true, MaxIterationsEnabled = true, MaxIterations = "3" };
                    CreateTokenActivityProxy pass = new CreateTokenActivityProxy { DisplayName = "Pass" };
                    pass.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)x" }, false, Guid.NewGuid()));
                    LfSequentialWorkflowProxy designed = run.Design(loop);
                    loop.AddChild(pass);
                    WorkflowCompletedEventArgs limited = run.Complete(designed, entry);
                    Activity root = limited.WorkflowDefinition;

                    // A while loop (condition checked before each pass) whose body renames the entry until its name holds "xx".
                    var renamed = run.Repository.Create(null, run.Repository.Root, "Pen order 2", EntryKind.Document, false);
                    WhileLoopActivityProxy loopWhile = new WhileLoopActivityProxy { DisplayName = "While", ProfileId = run.Profile.ProfileId };
                    loopWhile.Condition = ((IConditionExFactory)loopWhile).CreateRootCondition();
                    loopWhile.Condition.EntryConditions.Add(Condition(loopWhile, EntryConditionOperator.DoesNotContains, "xx"));
                    loopWhile.Options = new WhileLoopOptions { CheckType = LoopCheckType.CheckBefore, LoopWhileTrue = true, MaxIterationsEnabled = true, MaxIterations = "5" };
                    CreateTokenActivityProxy mark = new CreateTokenActivityProxy { DisplayName = "Mark" };
                    mark.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)x" }, false, Guid.NewGuid()));
                    LfSequentialWorkflowProxy designedWhile = run.Design(loopWhile);
                    designedWhile.DisplayName = run.Name + "While";
                    loopWhile.AddChild(mark);
                    loopWhile.AddChild(new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = run.Profile.ProfileId, NewName = "Pen %(Seen)" });
                    Activity rootWhile = run.Complete(designedWhile, renamed).WorkflowDefinition;
                    // What the loop its limit ended tracked (a message without a tracking key).
                    using (DbHelper helper = new DbHelper())
                    using (DbConnection connection = helper.CreateSqlConnection())
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "select m.message from search_activity_messages_log a join search_message m using (message_id) join search_instance_log i using (search_id) "
                            + "where i.instance_id = @instance_id and a.activity_name = 'Loop' and a.tracking_key is null";
                        CommandBuilder.AddParameterValue(command, "instance_id", limited.WorkflowInstance.InstanceId);
                        return new[] { WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)"), WorkflowTokenManager.ForActivity(rootWhile).ResolveTokens(rootWhile, "%(Seen)"),
                            run.Repository.FindEntry(renamed.Id).Name, Convert.ToString(CommandExecutor.ExecuteScalar(command, true)) };
                    }
                }
            }

            // A conditional sequence that adds its name to the lane token when its condition holds (by default: the entry's name starts with the value).
            private static ConditionalSequenceActivityProxy Sequence(DesignedRun run, string name, string value, Type kind = null, EntryConditionOperator op = EntryConditionOperator.StartsWith)
            {
                ConditionalSequenceActivityProxy sequence = new ConditionalSequenceActivityProxy { DisplayName = name, ProfileId = run.Profile.ProfileId };
                sequence.Condition = ((IConditionExFactory)sequence).CreateRootCondition();
                sequence.Condition.EntryConditions.Add(Condition(sequence, op, value, kind));
                CreateTokenActivityProxy lane = new CreateTokenActivityProxy { DisplayName = name + "Lane" };
                lane.CreateToken.Add(new CreateTokenInformation("Lane", new[] { "%(Lane)" + name }, false, Guid.NewGuid()));
                sequence.AddChild(lane);
                return sequence;
            }
        }

        // A condition of the kind (by default: on the entry's name), made by the activity's own factory.
        private static ConditionEx Condition(IConditionExFactory factory, EntryConditionOperator op, string value, Type kind = null)
        {
            ConditionEx condition = factory.CreateCondition(kind ?? typeof(EntryNameConditionProxy), factory.CreateBlankCondition());
            condition.Operator = op;
            condition.Value = value;
            return condition;
        }

        [Fact]
        public void DesignedConditionDecidesWhichSequenceRuns()
        {
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("Condition").DecideOnTheEntry();
            Assert.Equal("Pens", result[0]);
            Assert.Equal("<Parameters><Parameter Name=\"Lane\" Type=\"Single\"><Value>Pens</Value></Parameter></Parameters>", result[1]);
        }

        // The conditions on a document's electronic file extension, page count and a field decide which sequences run on it;
        // a shortcut has no electronic file, and its field is that of the document it points to.
        [Fact]
        public void DesignedConditionsOnTheDocumentDecideWhichSequencesRun()
        {
            Assert.Equal(new[] { "PdfPagedAcme", "", "Acme" }, ManagementHost.InServerDomain<IsolatedRun>("Document").DecideOnTheDocument());
        }

        // The loop's limit ends a loop whose condition keeps holding, and the loop tells its name, passes and limit; a
        // condition its own body makes false ends it before its limit.
        [Fact]
        public void RepeatLoopRunsWhileItsConditionHoldsUpToItsLimit()
        {
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("Repeat").RepeatWhileTheEntryMatches();
            Assert.Equal(new[] { "xxx", "xx", "Pen xx" }, result.Take(3));
            Assert.Contains("The activity 'Loop' has iterated 3 times. This is too many iterations as the limit is 3.", result[3]);
        }

        // A field condition made in the editor is saved with its field's name and type: a number field compares as a
        // number (10 is greater than 9; as text it is not).
        [Fact]
        public void FieldConditionComparesAsItsFieldsType()
        {
            IConditionExFactory factory = new ConditionalSequenceActivityProxy();
            EntryFieldConditionProxy amount = (EntryFieldConditionProxy)factory.CreateCondition(typeof(EntryFieldConditionProxy), factory.CreateBlankCondition());
            amount.FieldName = "Amount";
            amount.FieldType = MetadataFieldType.Numeric;
            amount.Operator = EntryConditionOperator.GreaterThan;
            amount.Value = "9";
            Assert.True(amount.EvaluteAgainst(new MetadataFilterData(new EntryFilterData(), field => field == "Amount" ? "10" : null, tag => false), true));
        }

        // An activity waiting on its condition is saved with the instance (persistence, a loop's copy of its body) and read back whole.
        [Fact]
        public void ConditionOfAWaitingActivityIsSavedWithTheInstance()
        {
            CompositeConditionEx condition = new CompositeConditionEx();
            condition.EntryConditions.Add(new EntryNameCondition { Operator = EntryConditionOperator.StartsWith, Value = "Pen" });
            WaitForEntryChangedActivity wait = new WaitForEntryChangedActivity { Name = "Arrived", Condition = new WorkflowActivityCondition { Condition = condition, ProfileId = ProfileId } };
            using (MemoryStream stream = new MemoryStream())
            {
                wait.Save(stream);
                stream.Position = 0;
                WorkflowActivityCondition read = ((WaitForEntryChangedActivity)Activity.Load(stream, null)).Condition;
                Assert.Equal(ProfileId, read.ProfileId);
                Assert.True(read.Condition.Evaluate(new EntryFilterData { EntryFullPath = "\\Pen order" }, new ConditionTraceContext()));
            }
        }
    }
}
