/*
 * Drives the designer end to end in another application domain, where a test runtime server, a
 * management host and the main form all live. A new sequential canvas is published as a template,
 * and a WinForms timer then acts as the user in the dialog that a main-menu item opens. The timer
 * is started before the menu click, so its ticks run inside whatever message loop shows the
 * dialog. The run hands back three strings: the template's name, the names the dialog listed, and
 * the opened document's state. The fact checks these strings in the test's own domain.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A new workflow started from a template kept on the server: published there as a template from the
    // designer (Workflow > Publish > Template), chosen in the template dialog of File > New > "Open template
    // workflow", its workflow file is fetched and opened in a document of its own as a workflow not yet saved.
    public class TemplateTests : IClassFixture<EditControlTests.Display>
    {
        /// <summary>
        /// Deriving from MarshalByRefObject lets the fact call this object through a proxy while
        /// the server, the form and the designer singletons stay in the other domain. Only the
        /// returned string array crosses back.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] OpenTemplate()
            {
                // The WCF subsystem is created under "wcfOperations" before the test server is
                // built on it. The finally closes the host first, and the server is disposed
                // afterwards when its using block ends.
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Obnevio.Workflow.Tests.Runtime.Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18735");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        // This replaces the current settings before the form exists, with the
                        // prompt for workflows without rules turned off.
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false };
                        // The GUID in "N" format (32 hex digits, no hyphens) makes the name match
                        // only the template published here when the dialog's list is searched
                        // below.
                        string name = "Approval " + Guid.NewGuid().ToString("N");
                        using (MainForm form = new MainForm())
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            IWorkflowUIDocument source = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), name);
                            // HideResultPrompt keeps the publish silent, and IsTemplate is set
                            // afterwards so the same action publishes a template. Invoke reports
                            // success through a null Error.
                            var publish = new PublishWorkflowAction(source, PublishWorkflowActionFlags.HideResultPrompt);
                            publish.SetFlag(PublishWorkflowActionFlags.IsTemplate, true);
                            Assert.Null(publish.Invoke().Error);

                            // The user picks the template in the dialog the menu item opens.
                            string listed = null;
                            var user = new Timer { Interval = 200 };
                            // Each tick returns early until the dialog is open and its single
                            // ListBox has items. It then stops the timer, so the selection and the
                            // accept run only once.
                            user.Tick += (s, e) =>
                            {
                                ChooseWorkflowTemplateDialog dialog = Application.OpenForms.OfType<ChooseWorkflowTemplateDialog>().FirstOrDefault();
                                ListBox templates = dialog?.Controls.OfType<ListBox>().Single();
                                if (templates == null || templates.Items.Count == 0)
                                    return;
                                user.Stop();
                                listed = string.Join(",", templates.Items.Cast<object>().Select(templates.GetItemText));
                                // FindIndex gives -1 when no shown text equals the name, and
                                // setting SelectedIndex to -1 clears the selection.
                                templates.SelectedIndex = templates.Items.Cast<object>().ToList().FindIndex(t => templates.GetItemText(t) == name);
                                dialog.AcceptButton.PerformClick();
                            };
                            user.Start();
                            // The menu item is found by a tooltip equal to the command's
                            // description, searched over the whole menu tree. Single throws if no
                            // item or more than one item has that tooltip.
                            string description = BaseProject.CommandManager["File.New.WorkflowTypes"].Description;
                            All(form.MainMenuStrip.Items).Single(i => i.ToolTipText == description).PerformClick();
                            // This waits at most 300 × 50 ms = 15 s for a second document, the
                            // source being the first. It pumps messages meanwhile so the timer and
                            // the opening can go on.
                            for (int wait = 0; wait < 300 && DUIManager.Instance.WorkflowDocuments.Count < 2; wait++)
                            {
                                System.Threading.Thread.Sleep(50);
                                Application.DoEvents();
                            }
                            user.Dispose();
                            IWorkflowUIDocument document = DUIManager.Instance.WorkflowDocuments.Last();
                            Assert.NotSame(source, document);
                            // For an unsaved new workflow the third string reads like "Approval
                            // <guid> True True": the name, Modified, and FilePath being null.
                            return new[] { name, listed, document.Workflow.WorkflowName + " " + document.Modified + " " + (document.FilePath == null) };
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            /// <summary>
            /// Walks depth first, yielding each menu item before its drop-down items. OfType skips
            /// separators and other non-menu items together with anything beneath them.
            /// </summary>
            private static System.Collections.Generic.IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items)
            {
                foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
                {
                    yield return item;
                    foreach (ToolStripMenuItem child in All(item.DropDownItems))
                        yield return child;
                }
            }
        }

        [Fact]
        public void ATemplatePublishedFromTheDesignerOpensFromTheFileMenuAsANewWorkflow()
        {
            // "Template" names the domain. The template must be among the listed names, and the
            // opened workflow must carry its name, be modified and have no file.
            string[] shown = ManagementHost.InServerDomain<IsolatedRun>("Template").OpenTemplate();
            Assert.Contains(shown[0], shown[1].Split(','));
            Assert.Equal(shown[0] + " True True", shown[2]);
        }
    }
}
