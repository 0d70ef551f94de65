using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // File > Close on the document in front (the last of two tabs) closes it for good: the other comes to the front,
    // and once none is left, Run has nothing to run. Closing the main window asks first for a changed workflow.
    public class CloseDocumentTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] CloseDocuments()
            {
                var seen = new List<string>();
                WFSettings.Current = new WFSettings();
                using (MainForm form = new MainForm { Size = new Size(900, 700) })
                {
                    DUIManager.Instance.Initialize(form);
                    form.Show();
                    IWorkflowUIDocument first = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "First");
                    IWorkflowUIDocument second = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Second");
                    ((Control)second.WorkflowUIControl).Focus();
                    Func<string> state = () =>
                    {
                        Command run = BaseProject.CommandManager["Workflow.RunWorkflows.RunCurrentWorkflow"];
                        run.UpdateState();
                        return (DUIManager.Instance.CurrentDocument?.Name ?? "none") + " [" + string.Join(",", DUIManager.Instance.WorkflowDocuments.Select(d => d.Name)) + "] run=" + run.Enabled;
                    };
                    seen.Add(state());
                    BaseProject.CommandManager["File.Close"].Execute();
                    seen.Add(state());

                    // The main window closing asks for the changed workflow; the user cancels, and the window stays
                    // (and cancels the choice of a workflow server, which the window shown asks for once messages are pumped).
                    CanvasDocumentTests.DropFromToolbox(first, typeof(DeleteEntryActivityProxy), 0);
                    var user = new Timer { Interval = 200 };
                    user.Tick += (s, e) =>
                    {
                        foreach (ChooseWorkflowServerDialog server in Application.OpenForms.OfType<ChooseWorkflowServerDialog>().ToList())
                            server.DialogResult = DialogResult.Cancel;
                        ClosingPrompt prompt = Application.OpenForms.OfType<ClosingPrompt>().FirstOrDefault();
                        if (prompt == null)
                            return;
                        seen.Add("asked " + prompt.Document.Name);
                        ((Button)prompt.Controls.Find("uxCancel", true).Single()).PerformClick();
                    };
                    user.Start();
                    form.Close();
                    user.Dispose();
                    seen.Add("open=" + !form.IsDisposed);

                    first.Modified = false;
                    BaseProject.CommandManager["File.Close"].Execute();
                    seen.Add(state());
                }
                return seen.ToArray();
            }
        }

        [Fact]
        public void ClosedDocumentsLeaveTheWindowAndClosingTheWindowAsks()
        {
            // Own domain: the window shown asks for a workflow server once messages are pumped.
            AppDomain domain = AppDomain.CreateDomain("CloseDocuments", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Equal(new[]
            {
                "Second [First,Second] run=True",
                "First [First] run=True",
                "asked First",
                "open=True",
                "none [] run=False",
            }, run.CloseDocuments());
        }
    }
}
