/*
 * Tests for the designer's main window, all sharing the class's display fixture. The toolbar test
 * builds and shows the window inside a separate AppDomain. It pumps messages for about two seconds
 * so layout and command state can settle, then returns every pair of visible main-strip buttons
 * whose bounds overlap; an empty array passes. The menu test checks the top-level menu titles and
 * finds the new-workflow item by using the command's description as its tooltip. It clicks that
 * item and checks that exactly one more workflow document is open and is the current one.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The main window gets the designer's menus, made of its commands; File > New > workflow opens a new workflow. Its
    // toolbar, shown, sets its buttons side by side.
    public class MainMenuTests : IClassFixture<EditControlTests.Display>
    {
        /// <summary>
        /// Derives from MarshalByRefObject, so the instance made in the other domain is called
        /// through a proxy, and the static settings and singletons it changes stay in that domain.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] ShowTheToolbar()
            {
                // These settings are written before MainForm is constructed, and a fresh
                // WFSettings replaces any current one. This happens only in the isolated domain.
                Obnevio.Workflow.Designer.Properties.Settings.Default.WorkflowServer = "localhost:19601";
                Obnevio.Workflow.Designer.Properties.Settings.Default.WorkflowServerHasBeenSet = true;
                WFSettings.Current = new WFSettings();
                using (MainForm form = new MainForm())
                {
                    DUIManager.Instance.Initialize(form);
                    form.StartPosition = FormStartPosition.Manual;
                    // Fixed bounds of 1272 by 873 at the origin give the strip the same width on
                    // every run, so the overlap result does not depend on the screen.
                    form.Bounds = new Rectangle(0, 0, 1272, 873);
                    form.Show();
                    // Forty rounds of a 50 ms sleep followed by DoEvents pump the message loop for
                    // about two seconds while the form is shown, so queued layout and state
                    // updates run before the bounds are read.
                    for (int wait = 0; wait < 40; wait++)
                    {
                        Thread.Sleep(50);
                        Application.DoEvents();
                    }
                    // The buttons the commands' state hides leave room on the strip for one that stood in its overflow at first.
                    ToolStripItem[] shown = DUIManager.Instance.ToolStrip.Items.Cast<ToolStripItem>().Where(item => item.Placement == ToolStripItemPlacement.Main && item.Visible).ToArray();
                    // Each visible item yields "A / B" for every other visible item whose bounds
                    // intersect it, so an overlapping pair appears twice, once from each side; an
                    // empty result means no two buttons overlap.
                    return shown.SelectMany(item => shown.Where(other => other != item && other.Bounds.IntersectsWith(item.Bounds)).Select(other => item.Text + " / " + other.Text)).ToArray();
                }
            }
        }

        [Fact]
        public void TheShownToolbarSetsItsButtonsSideBySide()
        {
            // The new domain is given the current domain's setup information, so it loads the same
            // assemblies, while its static state stays apart from the other tests.
            AppDomain domain = AppDomain.CreateDomain("Toolbar", null, AppDomain.CurrentDomain.SetupInformation);
            // CreateInstanceAndUnwrap returns a proxy, so ShowTheToolbar runs inside the new
            // domain and only the string array crosses back.
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Empty(run.ShowTheToolbar());
        }

        [Fact]
        public void TheMainMenuIsMadeOfTheCommandsAndRunsThem()
        {
            // Keeps settings that an earlier test set and creates them only when none exist.
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                // Ampersands mark access keys in menu text, so they are stripped; the titles must
                // be exactly these six, in this order.
                Assert.Equal(new[] { "File", "Edit", "View", "Workflow", "Tools", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));
                string description = BaseProject.CommandManager["File.New.ObnevioWorkflow"].Description;
                // The item is found by its tooltip matching the command's description, not by its
                // text or position; Single fails if no item, or more than one, carries it.
                ToolStripMenuItem newWorkflow = All(form.MainMenuStrip.Items).Single(i => i.ToolTipText == description);
                // Counting before the click lets the assertion hold however many documents were
                // already open.
                int open = DUIManager.Instance.WorkflowDocuments.Count;
                newWorkflow.PerformClick();
                Assert.Equal(open + 1, DUIManager.Instance.WorkflowDocuments.Count);
                Assert.Equal("New Workflow", DUIManager.Instance.CurrentDocument.Name);
            }
        }

        /// <summary>
        /// Walks the menu depth first, each item before its drop-down children. Entries that are
        /// not ToolStripMenuItem, such as separators, are skipped together with anything beneath
        /// them.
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
}
