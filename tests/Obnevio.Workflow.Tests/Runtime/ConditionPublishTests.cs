using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.CreateToken;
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
    // Activities made in the designer (conditional sequences whose conditions come from their own factory, token
    // activities inside them) are published by the workflow compiler's publisher; at runtime the conditions decide,
    // on the starting entry, which sequence makes its token.
    public class ConditionPublishTests
    {
        private static readonly Guid ProfileId = Guid.NewGuid();

        // A conditional sequence that makes its lane token when the entry's name starts with the prefix.
        private static ConditionalSequenceActivityProxy Sequence(string name, string namePrefix)
        {
            ConditionalSequenceActivityProxy sequence = new ConditionalSequenceActivityProxy { DisplayName = name, ProfileId = ProfileId };
            sequence.Condition = ((IConditionExFactory)sequence).CreateRootCondition();
            sequence.Condition.EntryConditions.Add(Condition(sequence, EntryConditionOperator.StartsWith, namePrefix));
            CreateTokenActivityProxy lane = new CreateTokenActivityProxy { DisplayName = name + "Lane" };
            lane.CreateToken.Add(new CreateTokenInformation("Lane", new[] { name }, false, Guid.NewGuid()));
            sequence.AddChild(lane);
            return sequence;
        }

        // A condition on the entry's name, made by the activity's own factory.
        private static ConditionEx Condition(IConditionExFactory factory, EntryConditionOperator op, string value)
        {
            ConditionEx byName = factory.CreateCondition(typeof(EntryNameConditionProxy), factory.CreateBlankCondition());
            byName.Operator = op;
            byName.Value = value;
            return byName;
        }

        [Fact]
        public void DesignedConditionDecidesWhichSequenceRuns()
        {
            string profileName = "Cond" + DateTime.UtcNow.Ticks;
            var repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(profileName, "admin", "secret");
            var entry = repository.Create(null, repository.Root, "Pen order", EntryKind.Document, false);
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Orders" };
            // A wait whose condition already holds on the entry lets the run go on at once.
            WaitForEntryChangedActivityProxy wait = new WaitForEntryChangedActivityProxy { DisplayName = "Arrived", ProfileId = ProfileId };
            wait.Condition = ((IConditionExFactory)wait).CreateRootCondition();
            wait.Condition.EntryConditions.Add(Condition(wait, EntryConditionOperator.EndsWith, "order"));
            designed.AddChild(wait);
            designed.AddChild(Sequence("Pens", "Pen"));
            designed.AddChild(Sequence("Rush", "Rush"));
            Activity workflow = new ProxyPublisher().Publish(designed);
            workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = profileName, ProfileId = ProfileId } });

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = profileName, Type = WorkflowExternalObjectType.ConnectionProfile,
                    Value = new ConnectionProfile(profileName, "localhost", profileName, "admin", "secret").ToXML() });
                int workflowId = server.Publish(profileName, workflow);
                WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId, new Dictionary<string, object> { { "LfEntryId", entry.Id } }));
                Activity root = completed.WorkflowDefinition;
                Assert.Equal("Pens", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Lane)"));
            }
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
