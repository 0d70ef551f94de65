using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The main window gets the designer's menus, made of its commands; File > New > workflow opens a new workflow.
    public class MainMenuTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheMainMenuIsMadeOfTheCommandsAndRunsThem()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.Equal(new[] { "File", "Edit", "View", "Workflow", "Tools", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));
                string description = BaseProject.CommandManager["File.New.ObnevioWorkflow"].Description;
                ToolStripMenuItem newWorkflow = All(form.MainMenuStrip.Items).Single(i => i.ToolTipText == description);
                int open = DUIManager.Instance.WorkflowDocuments.Count;
                newWorkflow.PerformClick();
                Assert.Equal(open + 1, DUIManager.Instance.WorkflowDocuments.Count);
                Assert.Equal("New Workflow", DUIManager.Instance.CurrentDocument.Name);
            }
        }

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
