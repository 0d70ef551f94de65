using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.ForEach.Controllers;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A for-each loop over the values of a multi-value token runs its body once per value; inside the body the
    // loop's CurrentValue token is the value of the pass (the loop redirects it to its running body's current item).
    public class ForEachRunTests
    {
        [Fact]
        public void LoopRunsItsBodyForEachValue()
        {
            CreateTokenOptions items = new CreateTokenOptions();
            items.CreateTokens.Add(new CreateTokenInformation("Items", new[] { "Pen", "Ink" }, true, Guid.NewGuid()));
            CreateTokenOptions seen = new CreateTokenOptions();
            seen.CreateTokens.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)%(Loop_CurrentValue)/" }, false, Guid.NewGuid()));
            ForEachSequence body = new ForEachSequence { Name = "Body" };
            body.Activities.Add(new CreateTokenActivity { Name = "Note", Options = seen });
            GeneralForEachActivity loop = new GeneralForEachActivity { Name = "Loop", ControllerType = typeof(ForEachValueController) };
            loop.SetValue(ForEachActivityBase.FixedCollectionProperty, new ForEachValueProxyOptions(new[] { "%(Items)" }));
            loop.Activities.Add(body);
            SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow", UserDefinedParameters = new WorkflowUserParameters() };
            workflow.Activities.Add(new CreateTokenActivity { Name = "NewItems", Options = items });
            workflow.Activities.Add(loop);

            using (Server server = new Server())
            {
                int workflowId = server.Publish("ForEach" + DateTime.UtcNow.Ticks, workflow);
                WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId));
                Activity root = completed.WorkflowDefinition;
                Assert.Equal("Pen/Ink/", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)"));
            }
        }
    }
}
