using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.Exceptions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A try-catch block made in the designer is published by the workflow compiler's publisher; at runtime a
    // failing step of its try branch runs the catch branch, and the workflow goes on.
    public class ExceptionPublishTests
    {
        private static CreateTokenActivityProxy Token(string name, string value)
        {
            CreateTokenActivityProxy token = new CreateTokenActivityProxy { DisplayName = name };
            token.CreateToken.Add(new CreateTokenInformation(value, new[] { value }, false, Guid.NewGuid()));
            return token;
        }

        [Fact]
        public void CaughtFailureRunsTheCatchBranch()
        {
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Guarded" };
            ExceptionCompositeProxy block = new ExceptionCompositeProxy { DisplayName = "TryCatch" };
            block.Children[0].DisplayName = "Try";
            ((ICompositeActivityProxyEx)block.Children[0]).AddChild(new ThrowProxy { DisplayName = "Fail", FaultType = typeof(InvalidOperationException).AssemblyQualifiedName });
            ExceptionCatchProxy caught = (ExceptionCatchProxy)block.Children[1];
            caught.DisplayName = "Catch";
            caught.FaultType = typeof(Exception).AssemblyQualifiedName;
            caught.AddChild(Token("Handle", "Caught"));
            designed.AddChild(block);
            designed.AddChild(Token("After", "Done"));
            Activity workflow = new ProxyPublisher().Publish(designed);

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                int workflowId = server.Publish("Guarded" + DateTime.UtcNow.Ticks, workflow);
                Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId, new Dictionary<string, object>())).WorkflowDefinition;
                Assert.Equal("Caught Done", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Caught) %(Done)"));
            }
        }
    }
}
