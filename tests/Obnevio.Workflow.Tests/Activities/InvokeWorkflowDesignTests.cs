using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.InvokeWorkflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // An invoke-workflow step as the designer makes it: the invoked workflow's input argument given a value in the
    // step's edit control (its input grid), the step published by the workflow compiler's publisher: the runtime step
    // names the workflow and carries the arguments, the input with its value.
    public class InvokeWorkflowDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        [Fact]
        public void AnArgumentGivenInTheEditControlIsPublished()
        {
            InvokeWorkflowActivityProxy step = new InvokeWorkflowActivityProxy { DisplayName = "Invoke", IsSynchronous = true };
            step.Workflow = new InvokeWorkflowReference { WorkflowName = "Child", Parameters = new List<IWorkflowParameter>
            {
                new WorkflowParameter("Who", new string[0], false, TokenMetaTypes.String, new[] { "Who" }),
                new WorkflowParameter("Result", new string[0], false, TokenMetaTypes.String, false),
            }.AsReadOnly() };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Caller" };
            designed.AddChild(step);
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = step;
                Control control = (Control)pane.GetProperty("Workflow").EditControl;
                DataGridView inputs = control.Controls.Find("uxInputContainer", true).Single().Controls.OfType<Obnevio.Workflow.UI.Parameters.ParametersControl>().Single().Controls.OfType<DataGridView>().Single();
                inputs.Rows[0].Cells[1].Value = "%(Name)";
            }
            Assert.Equal(new[] { "%(Name)" }, step.Workflow.Parameters.Single(p => p.TokenName == "Who").Value);

            SyncableInvokeWorkflowActivity published = (SyncableInvokeWorkflowActivity)((CompositeActivity)new ProxyPublisher().Publish(designed)).Activities.Single();
            Assert.Equal("Child", published.Options.WorkflowName);
            Assert.Equal(new[] { "%(Name)" }, published.Parameters.Single(p => p.Style == ParameterStyle.In).Value);
            Assert.Equal("Result", published.Parameters.Single(p => p.Style == ParameterStyle.Out).TokenName);
        }
    }
}
