/*
 * Builds a one-step designed workflow, then opens the step's Options editor in a property pane. A
 * timer started before the record is added polls the open forms until the Read XML dialog appears,
 * fills it in and confirms it. Once the pane is disposed, the test checks the match type the
 * dialog stored on the step. It then publishes the designed workflow, runs it on a runtime server,
 * and resolves the step's token against the completed workflow's root.
 */
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.Activities.Xml;
using Obnevio.Workflow.Activities.Xml.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // A Read XML step as the designer makes it: an expression added through the step's edit control (its dialog
    // filled in and confirmed), the step published by the workflow compiler's publisher and run; its token holds
    // what the expression read.
    public class ReadXmlDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        [Fact]
        public void AnExpressionAddedInTheEditControlIsReadWhenTheWorkflowRuns()
        {
            // Two item elements give the two values that the token is expected to join as "Pen,
            // Ink".
            ReadXmlActivityProxy step = new ReadXmlActivityProxy { DisplayName = "Order", InputXml = "<order><item>Pen</item><item>Ink</item></order>" };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Orders" };
            designed.AddChild(step);
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            using (Timer answer = new Timer { Interval = 50 })
            {
                pane.SelectedObject = step;
                Control control = (Control)pane.GetProperty("Options").EditControl;
                answer.Tick += (s, e) =>
                {
                    ReadXmlDialog dialog = Application.OpenForms.OfType<ReadXmlDialog>().FirstOrDefault();
                    // Anything else open (an error box) is closed, so that a failure ends the test instead of waiting.
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToArray())
                        other.Close();
                    // No dialog yet, so the timer keeps ticking every 50 ms until one opens.
                    if (dialog == null)
                        return;
                    // Stopping first keeps a later tick from filling in the dialog again after OK.
                    answer.Stop();
                    dialog.Controls.Find("uxName", true).Single().Text = "Items";
                    ((TokenTextboxWithMenu)dialog.Controls.Find("uxXPathExpression", true).Single()).TextBox.Text = "/order/item";
                    ((ComboBox)dialog.Controls.Find("uxMatchType", true).Single()).SelectedIndex = 2;
                    ((Button)dialog.Controls.Find("uxOK", true).Single()).PerformClick();
                };
                answer.Start();
                control.Controls.OfType<RecordList>().Single().AddNewRecord();
            }
            Assert.Equal(PatternMatchingMatchType.AllMatchesMV, step.Options.Single().MatchType);

            using (Runtime.Server server = new Runtime.Server())
            {
                Activity workflow = new ProxyPublisher().Publish(designed);
                // The ticks make each run's published name distinct; any result other than
                // completion fails IsType.
                Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish("ReadXml" + System.DateTime.UtcNow.Ticks, workflow))).WorkflowDefinition;
                // The token is the step's display name and the expression's name joined by an
                // underscore.
                Assert.Equal("Pen, Ink", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Order_Items)"));
            }
        }
    }
}
