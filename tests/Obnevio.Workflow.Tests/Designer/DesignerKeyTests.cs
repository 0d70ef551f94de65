/*
 * Checks that WFDefaultKeys fills a CommandKeyMap, that applying the map to the shared
 * BaseProject.CommandManager makes key presses run commands, and that the flowchart key depends on
 * WFSettings.Current.EnableFlowcharts. Both the settings and the command manager are process-wide,
 * so each is put back in a finally block.
 */
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Project.CommandManager;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's default keys, as its main window assigns them to the commands.
    public class DesignerKeyTests
    {
        [Fact]
        public void DefaultKeysRunTheirCommandsAndFlowchartKeysFollowTheOption()
        {
            // Kept so that the finally block at the end can restore the settings other tests read.
            WFSettings before = WFSettings.Current;
            // Fresh settings, so the flowchart key depends only on their defaults.
            WFSettings.Current = new WFSettings();
            CommandKeyMap keys = new CommandKeyMap();
            new WFDefaultKeys().Assign(keys);
            Assert.Equal(Keys.O | Keys.Control, keys.GetKey("File.Open"));
            // While flowcharts are off, the map holds no key for this command.
            Assert.Equal(Keys.None, keys.GetKey("File.New.ObnevioFlowchart"));

            int zooms = 0;
            Command zoomIn = new Command { ID = "View.ZoomIn" };
            zoomIn.Clicked += (sender, args) => zooms++;
            // In place of the designer's own zoom command while this test runs, when a window has registered it.
            Command designers = BaseProject.CommandManager["View.ZoomIn"];
            // The designer's command is taken out for the counting one and added back in the
            // finally block.
            if (designers != null)
                BaseProject.CommandManager.Remove(designers);
            BaseProject.CommandManager.Add(zoomIn);
            try
            {
                keys.Apply(BaseProject.CommandManager);
                // The numeric keypad's plus is shown; the main keyboard's plus also zooms.
                Assert.Equal(Keys.Add | Keys.Control, zoomIn.ShortcutKeys);
                Assert.True(BaseProject.CommandManager.ProcessKeys(Keys.Add | Keys.Control));
                Assert.True(BaseProject.CommandManager.ProcessKeys(Keys.Oemplus | Keys.Control));
                // Each press ran Clicked once: 1 + 1 = 2.
                Assert.Equal(2, zooms);
            }
            finally
            {
                // The test's command is removed before the designer's is added back, so the two
                // are not registered together.
                BaseProject.CommandManager.Remove(zoomIn);
                if (designers != null)
                    BaseProject.CommandManager.Add(designers);
            }

            try
            {
                WFSettings.Current.EnableFlowcharts = true;
                // A new map is needed because Assign reads the option when it runs.
                keys = new CommandKeyMap();
                new WFDefaultKeys().Assign(keys);
                Assert.Equal(Keys.N | Keys.Control | Keys.Shift, keys.GetKey("File.New.ObnevioFlowchart"));
            }
            finally
            {
                WFSettings.Current = before;
            }
        }
    }
}
