using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A designed for-each loop is published with its body in the container the loop names (the runtime loop runs
    // that body once per item), and a step bound to the loop's current entry reads the body's current item.
    public class ForEachPublishTests
    {
        [Fact]
        public void LoopBodyIsPublishedInItsContainerWhereTheCurrentEntryBindingPoints()
        {
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Loops" };
            ForEachEntryActivityProxy loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
            RetrieveFieldValueActivityProxy fields = new RetrieveFieldValueActivityProxy { DisplayName = "Fields" };
            designed.AddChild(loop);
            loop.AddChild(fields);
            fields.SetBinding("EntryInformation", new ActivityBindingProxy(loop, ForEachEntryActivityProxy.CurrentEntryPropertyName));

            CompositeActivity workflow = (CompositeActivity)new ProxyPublisher().Publish(designed);

            GeneralForEachActivity published = Assert.IsType<GeneralForEachActivity>(workflow.Activities[0]);
            ForEachSequence body = Assert.IsType<ForEachSequence>(Assert.Single(published.Activities));
            Activity step = Assert.Single(body.Activities);
            ActivityBind bind = step.GetBinding(EntryInformation82.EntryInformationProperty);
            Assert.Equal(body.Name, bind.Name);
            Assert.Equal("CurrentItem", bind.Path);
        }
    }
}
