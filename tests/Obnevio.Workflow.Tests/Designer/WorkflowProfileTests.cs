using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A workflow's connection profile given in the properties pane: the user's own profile (Tools > Options, the default
    // one) added to the new workflow there is what its Rename Entry step, naming no profile, works through once published,
    // and what a Find Entries step's entry is edited through.
    public class WorkflowProfileTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedDesign : MarshalByRefObject
        {
            /// <summary>The path of the starting entry after the run.</summary>
            public string RenameThroughTheProfileAddedInThePane()
            {
                // The user's profiles in a configuration folder of the test's own.
                string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "profiles" + Guid.NewGuid().ToString("N")));
                try
                {
                    using (DesignedRun run = new DesignedRun(19905))
                    {
                        using (var manager = new ConnectionProfileManager())
                        {
                            manager.AddUserProfile(new ConnectionProfile("Mine", "localhost", run.Name, "admin", "secret"));
                            manager.Save();
                        }
                        Entry invoice = run.Repository.Create(null, run.Repository.Root, "Invoice 7", EntryKind.Document, false);
                        WFSettings.Current = new WFSettings { DefaultConnectionProfileName = "Mine" };
                        using (MainForm form = new MainForm { Size = new Size(900, 700) })
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = run.Registration;
                            // The document tabs tell which document is in front (and so which canvas the pane follows) once they have a window.
                            Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), run.Name);
                            var root = (LfSequentialWorkflowProxyBase)document.Workflow.RootActivity;
                            document.WorkflowUI.SelectionManager.SelectActivity(root, true);

                            // Add... under the workflow's connection profiles; the chooser offers the default profile, which the user takes.
                            var user = new Timer { Interval = 200 };
                            user.Tick += (s, e) =>
                            {
                                foreach (ChooseConnectionProfileDialog chooser in Application.OpenForms.OfType<ChooseConnectionProfileDialog>().ToList())
                                    ((Button)chooser.AcceptButton).PerformClick();
                            };
                            user.Start();
                            // (The button's click as PerformClick would give it: the window is not shown, so its buttons can't take the focus.)
                            Button add = CanvasDocumentTests.Find<Button>(DUIManager.Instance.PropertiesViewer).Single(b => b.Text == CommonWorkflowStrings.Add + "...");
                            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(add, new object[] { EventArgs.Empty });
                            user.Dispose();

                            // A step that needs a profile for its entry (Find Entries) is edited through that one, the pane's only profile.
                            var find = new FindEntriesActivityProxy { DisplayName = "Find" };
                            root.AddChild(find);
                            document.WorkflowUI.SelectionManager.SelectActivity(find, true);
                            form.Enabled = true; // (as the window is once it shows, which it doesn't here)
                            bool entryEditable = CanvasDocumentTests.Find<Obnevio.UI.Properties.PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single().GetProperty("EntryPath").Enabled;
                            root.RemoveChild(find);

                            root.AddChild(new RenameEntryActivityProxy { DisplayName = "Rename", NewName = "Invoice 8" });
                            run.Complete(root, invoice);
                            return run.Repository.PathOf(invoice) + " " + entryEditable;
                        }
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                }
            }
        }

        [Fact]
        public void AStepWorksThroughTheUsersProfileAddedInThePane()
        {
            Assert.Equal("\\Invoice 8 True", ManagementHost.InServerDomain<IsolatedDesign>("WorkflowProfile").RenameThroughTheProfileAddedInThePane());
        }
    }
}
