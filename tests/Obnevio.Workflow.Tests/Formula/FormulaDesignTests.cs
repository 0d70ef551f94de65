using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Arithmetic;
using Obnevio.Workflow.Activities.Formula.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Formula
{
    // The designer's token calculator step: a token added through its edit control (the formula dialog filled in
    // and confirmed), the step published by the workflow compiler's publisher and run; the token holds the value.
    public class FormulaDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        [Fact]
        public void ATokenAddedInTheEditControlIsCalculatedWhenTheWorkflowRuns()
        {
            ArithmeticActivityProxy step = new ArithmeticActivityProxy { DisplayName = "Price" };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Prices" };
            designed.AddChild(step);
            new SequentialWorkflowCanvas(designed);
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            using (Timer answer = new Timer { Interval = 50 })
            {
                pane.SelectedObject = step;
                Control control = (Control)pane.GetProperty("TokenProxies").EditControl;
                Assert.IsType<FormulaTokensEditControl>(control);
                answer.Tick += (s, e) =>
                {
                    FormulaTokenForm form = Application.OpenForms.OfType<FormulaTokenForm>().FirstOrDefault();
                    // Anything else open (an error box) is closed, so that a failure ends the test instead of waiting.
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                        other.Close();
                    if (form == null)
                        return;
                    answer.Stop();
                    form.Controls.Find("uxTokenName", true).Single().Text = "Total";
                    ((TokenRichTextboxWithMenu)form.Controls.Find("uxFormulaEditor", true).Single()).TextBox.Text = "2*3+1";
                    ((Button)form.Controls.Find("uxOK", true).Single()).PerformClick();
                };
                answer.Start();
                control.Controls.OfType<RecordList>().Single().AddNewRecord();
            }
            Assert.Equal("2*3+1", step.TokenProxies.Single().Expression);

            using (Runtime.Server server = new Runtime.Server())
            {
                Activity workflow = new ProxyPublisher().Publish(designed);
                Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish("Formula" + System.DateTime.UtcNow.Ticks, workflow))).WorkflowDefinition;
                Assert.Equal("7", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Price_Total)"));
            }
        }
    }
}
