using System;
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Arithmetic;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Formula.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Formula
{
    // The designer's token calculator step: a token added through its edit control (the formula dialog filled in
    // and confirmed), the workflow published through the server's compiler and run; the token holds the value.
    public class FormulaDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The expression the dialog gave the token, and the token's value after the run.</summary>
            public string[] CalculateTypedToken()
            {
                using (DesignedRun run = new DesignedRun(19101))
                {
                    ArithmeticActivityProxy step = new ArithmeticActivityProxy { DisplayName = "Price" };
                    LfSequentialWorkflowProxy designed = run.Design(step);
                    using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
                    using (Timer answer = new Timer { Interval = 50 })
                    {
                        pane.SelectedObject = step;
                        Control control = (Control)pane.GetProperty("TokenProxies").EditControl;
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
                        ((FormulaTokensEditControl)control).Controls.OfType<RecordList>().Single().AddNewRecord();
                    }
                    Activity root = run.Complete(designed, null).WorkflowDefinition;
                    return new[] { step.TokenProxies.Single().Expression, WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Price_Total)") };
                }
            }
        }

        [Fact]
        public void ATokenAddedInTheEditControlIsCalculatedWhenTheWorkflowRuns()
        {
            Assert.Equal(new[] { "2*3+1", "7" }, ManagementHost.InServerDomain<IsolatedRun>("Formula").CalculateTypedToken());
        }

        // An argument written as an expression is one value of the average.
        [Fact]
        public void AverageCountsAnExpressionArgumentAsOneValue()
        {
            Assert.Equal("5", new ArithmeticActivityModule().EvaluateExpression("AVERAGE(2*3, 4)", null, null));
        }

        // A function left without its closing parenthesis is refused rather than cut short.
        [Fact]
        public void FunctionWithoutItsClosingParenthesisIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => new ArithmeticActivityModule().EvaluateExpression("SUM(1, 23", null, null));
        }
    }
}
