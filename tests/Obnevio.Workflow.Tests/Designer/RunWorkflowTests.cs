using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // Workflow > Run on a workflow published from the canvas, the focus left in an empty box of the properties pane: the
    // run dialog's choices are kept for the workflow and the direct start reaches the server, whose refusal (no licence
    // here) the designer shows as an error;
    // Browse... for a starting entry of a workflow that has no connection profile tells the user so; with the repository's
    // profile it lists the repository's entries, and the run starts on the one picked.
    public class RunWorkflowTests : IClassFixture<EditControlTests.Display>
    {

        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The designer's messages while the user clicks the button of the run dialog (then Cancel, for another than Run).</summary>
            public string[] RunFromTheDesigner(string button, int port, out bool optionsKept)
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Obnevio.Workflow.Tests.Runtime.Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:" + port);
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        WorkflowApplication.Default.Registration = registration;
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false };
                        string name = "Run " + Guid.NewGuid().ToString("N");
                        using (var connection = WorkflowConnection.CreateDefaultConnection())
                        using (MainForm form = new MainForm())
                        {
                            // A canvas published from the designer (Workflow > Publish): the publish keeps the server's id and version on it.
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            // The document tabs tell which document is in front (and so which canvas the pane follows) once they have a window.
                            Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), name);
                            Assert.Null(new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke().Error);
                            PublishedWorkflow published = connection.Database.GetPublishedWorkflow(name, true);

                            // The user runs it from the dialog with the options as they stand; the designer's messages are answered and read.
                            var shown = new List<string>();
                            bool clicked = false;
                            var user = new Timer { Interval = 200 };
                            user.Tick += (s, e) =>
                            {
                                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                                {
                                    if (open is RunWorkflowDialog && clicked && button != "Run")
                                        open.DialogResult = DialogResult.Cancel;
                                    else if (open is RunWorkflowDialog)
                                    {
                                        clicked = true;
                                        // Clicked once this tick is over: Mono's timer doesn't tick again while its handler runs (here, a message box's loop).
                                        Button clickedButton = open.Controls.OfType<Button>().Single(b => b.Text == button);
                                        open.BeginInvoke((Action)clickedButton.PerformClick);
                                    }
                                    else if (open is ShortErrorDialog)
                                    {
                                        shown.Add(((ShortErrorDialog)open).Error.Message);
                                        open.DialogResult = DialogResult.OK;
                                    }
                                    else
                                    {
                                        var text = open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                                        if (text != null)
                                            shown.Add((string)text.GetValue(open));
                                        open.DialogResult = DialogResult.OK;
                                    }
                                }
                            };
                            user.Start();
                            // The root selected (as a click on the canvas selects it) and the focus left in its BusinessProcessOptions box (as a
                            // Tab after its name leaves it): a text that isn't the options' XML is refused, the options' XML taken, and the box
                            // emptied again is no value.
                            var root = (LfSequentialWorkflowProxy)document.Workflow.RootActivity;
                            document.WorkflowUI.SelectionManager.SelectActivity(root, true);
                            DUIManager.Instance.PropertiesViewer.SelectProperty("BusinessProcessOptions");
                            TextBox box = CanvasDocumentTests.Find<TextBox>(((Obnevio.UI.Properties.PropertyEditPanelContainer)DUIManager.Instance.PropertiesViewer.PropertySelector).SelectedProperty).Single();
                            box.Text = "x";
                            box.Text = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessOptions))
                                .ConvertToString(new Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessOptions());
                            Assert.NotNull(root.BusinessProcessOptions);
                            box.Text = string.Empty;
                            Assert.Null(root.BusinessProcessOptions);
                            new RunWorkflowAction().Invoke();
                            user.Dispose();
                            optionsKept = WFSettings.Current.DebugOptions.ContainsSetting(RunWorkflowAction.GetRunWorkflowXmlKey(connection.ServerId, published.Id.ToString()));
                            return shown.ToArray();
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }
        }

        public class IsolatedBrowse : MarshalByRefObject
        {
            /// <summary>
            /// Run > Browse... on a published workflow with the repository's profile: what the browser lists under the repository,
            /// the starting entry id that the run dialog then shows (the document picked), and the designer's messages once run.
            /// </summary>
            public string[] BrowseAndRun(int port, out string[] listed, out bool pickedShown)
            {
                using (DesignedRun run = new DesignedRun(port))
                using (MainForm form = new MainForm())
                {
                    run.Repository.Create(null, run.Repository.Root, "Inbox", Obnevio.RepositoryServer.EntryKind.Folder, false);
                    int invoice = run.Repository.Create(null, run.Repository.Root, "Invoice 7", Obnevio.RepositoryServer.EntryKind.Document, false).Id;
                    WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false };
                    DUIManager.Instance.Initialize(form);
                    WorkflowApplication.Default.Registration = run.Registration;
                    IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), run.Design(), run.Name);
                    Assert.Null(new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke().Error);

                    var shown = new List<string>();
                    string[] nodes = null;
                    bool browsed = false, picked = false;
                    var user = new Timer { Interval = 200 };
                    user.Tick += (s, e) =>
                    {
                        // The window in front.
                        Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                        if (open is RunWorkflowDialog)
                        {
                            // Browse... first, then Run (clicked once this tick is over); the entry id box is the dialog's first.
                            picked |= browsed && open.Controls.OfType<TextBox>().First().Text == invoice.ToString();
                            Button button = open.Controls.OfType<Button>().Single(b => b.Text == (browsed ? "Run" : "Browse..."));
                            browsed = true;
                            open.BeginInvoke((Action)button.PerformClick);
                        }
                        else if (open is LfFolderBrowserDialog)
                        {
                            TreeView tree = open.Controls.OfType<EntryTreeView>().Single();
                            nodes = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Invoice 7");
                            open.DialogResult = DialogResult.OK;
                        }
                        else if (open is ShortErrorDialog)
                        {
                            shown.Add(((ShortErrorDialog)open).Error.Message);
                            open.DialogResult = DialogResult.OK;
                        }
                        else if (open != null)
                            open.DialogResult = DialogResult.OK;
                    };
                    user.Start();
                    new RunWorkflowAction().Invoke();
                    user.Dispose();
                    listed = nodes;
                    pickedShown = picked;
                    return shown.ToArray();
                }
            }
        }

        [Fact]
        public void BrowseListsTheRepositoryAndRunsOnThePickedEntry()
        {
            string[] listed;
            bool pickedShown;
            string[] shown = ManagementHost.InServerDomain<IsolatedBrowse>("BrowseRun").BrowseAndRun(19940, out listed, out pickedShown);
            Assert.Equal(new[] { "Inbox", "Invoice 7" }, listed);
            Assert.True(pickedShown);
            Assert.EndsWith("Workflow server needs license to connect to a Obnevio Rio Server.", Assert.Single(shown));
        }

        [Fact]
        public void ARunReachesTheServerWhichRefusesItUnlicensed()
        {
            bool optionsKept;
            string[] shown = ManagementHost.InServerDomain<IsolatedRun>("Run").RunFromTheDesigner("Run", 18741, out optionsKept);
            Assert.True(optionsKept);
            Assert.EndsWith("Workflow server needs license to connect to a Obnevio Rio Server.", Assert.Single(shown));
        }

        [Fact]
        public void BrowseForAnEntryOfAWorkflowWithoutAProfileTellsTheUser()
        {
            bool optionsKept;
            string[] shown = ManagementHost.InServerDomain<IsolatedRun>("Browse").RunFromTheDesigner("Browse...", 19906, out optionsKept);
            Assert.Equal(Obnevio.Workflow.Designer.Resources.WorkflowHasNoConnectionProfile, Assert.Single(shown));
        }
    }
}
