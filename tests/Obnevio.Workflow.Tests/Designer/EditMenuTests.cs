using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Delay;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The Edit menu on the canvas in front: with an activity selected its items are on, Copy and Paste add a copy (named apart) after
    // it, Delete takes one out, and Undo and Redo step back and forth over what was added, removed or changed (each
    // change an undo step of its own, described in the Undo list).
    public class EditMenuTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] EditOnTheCanvas()
            {
                var seen = new List<string>();
                WFSettings.Current = new WFSettings();
                using (MainForm form = new MainForm { Size = new Size(900, 700) })
                {
                    DUIManager.Instance.Initialize(form);
                    // Shown (the edit menu works on the canvas holding the focus); the server is not asked for here.
                    form.Show();
                    IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Reminder");
                    IList<IActivityProxyEx> steps = document.Workflow.RootActivity.Children;
                    CanvasDocumentTests.DropFromToolbox(document, typeof(DelayActivityProxy), 0);
                    var delay = (DelayActivityProxy)steps.Single();
                    document.Modified = false;
                    ((Control)document.WorkflowUIControl).Focus();

                    Func<string, string> run = id =>
                    {
                        BaseProject.CommandManager[id].Execute();
                        return id + ":" + steps.Count;
                    };
                    seen.Add(State("Edit.Copy", "Edit.Paste", "Edit.Delete", "Edit.Undo", "Edit.Redo"));
                    seen.Add(run("Edit.Copy"));
                    seen.Add(State("Edit.Paste"));
                    seen.Add(run("Edit.Paste"));
                    seen.Add(string.Join(",", steps.Select(step => step.GetType().Name + (step == delay ? "" : "'"))) + " " + document.Modified);
                    seen.Add(run("Edit.Delete"));
                    seen.Add(steps.Single() == delay ? "delay left" : "copy left");
                    seen.Add(string.Join(" | ", ((IMultiUndo)document.Workflow.UndoManager).UndoTransactions));
                    seen.Add(run("Edit.Undo"));
                    seen.Add(run("Edit.Redo"));

                    // A change of a property (as the properties pane makes it) is undone too.
                    delay.Duration = new DurationInformation { Minutes = "5" };
                    seen.Add(run("Edit.Undo") + " " + delay.Duration.Minutes);
                }
                return seen.ToArray();
            }

            private static string State(params string[] ids)
            {
                return string.Join(" ", ids.Select(id =>
                {
                    BaseProject.CommandManager[id].UpdateState();
                    return id + "=" + BaseProject.CommandManager[id].Enabled;
                }));
            }
        }

        [Fact]
        public void TheEditMenuCopiesPastesDeletesAndUndoesOnTheCanvas()
        {
            // Own domain: the window shown asks for a workflow server once messages are pumped, which no test here does.
            AppDomain domain = AppDomain.CreateDomain("EditMenu", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Equal(new[]
            {
                "Edit.Copy=True Edit.Paste=False Edit.Delete=True Edit.Undo=True Edit.Redo=False",
                "Edit.Copy:1",
                "Edit.Paste=True",
                "Edit.Paste:2",
                "DelayActivityProxy,DelayActivityProxy' True",
                "Edit.Delete:1",
                "delay left",
                "Delete Delay 2 | Paste Delay 2 | Delay",
                "Edit.Undo:2",
                "Edit.Redo:1",
                "Edit.Undo:1 0",
            }, run.EditOnTheCanvas());
        }
    }
}
