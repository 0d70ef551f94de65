/*
 * Tests of the designer's saved files: a layout file named after the UI culture, a user settings
 * file and an options file. Each test builds a MainForm, initializes the shared
 * DUIManager.Instance on it, saves, changes the values in memory, loads them back and checks that
 * the saved values return. The files sit under the roaming application data folder and are deleted
 * in finally blocks. Because DUIManager.Instance and WFSettings.Current are static, each test puts
 * back DesignMode or the info tip number that it changed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's layout file keeps what was open (the canvases, the one in front, the design
    // mode) for the next start; its options file keeps the settings.
    public class DesignerLayoutTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheLayoutFileBringsBackTheOpenCanvasAndTheDesignMode()
        {
            // A WFSettings is created only if none is current, so the tests can run in any order.
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio", "WF");
            // The layout file name carries the culture name, for example "Layout.en-US.xml" under
            // en-US.
            string file = Path.Combine(folder, "Layout." + CultureInfo.CurrentUICulture.Name + ".xml");
            Directory.CreateDirectory(folder);
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Order approval");
                document.FilePath = Path.Combine(folder, "Order approval.wfx");
                // DesignMode is set to false before saving, so the true value set later can only
                // become false again through the load.
                DUIManager.Instance.DesignMode = false;
                try
                {
                    // The extra layout info is registered under its key before SaveLayouts writes
                    // the file; it is removed and DesignMode flipped afterwards, so the assertions
                    // rely on what comes back from disk.
                    DUIManager.Instance.LayoutManager.SaveLayout("AdditionalLayoutInfoKey", DUIManagerSerializer.SaveAdditionalLayoutInfo);
                    DUIManagerSerializer.SaveLayouts();
                    DUIManager.Instance.LayoutManager.RemoveLayout("AdditionalLayoutInfoKey");
                    DUIManager.Instance.DesignMode = true;
                    // LoadLayouts is expected to return true when the file exists.
                    Assert.True(DUIManagerSerializer.LoadLayouts());
                }
                finally
                {
                    File.Delete(file);
                }
                // Loading the additional layout info restores the design mode and the path of the
                // document that was in front.
                DUIManagerSerializer.LoadAdditionalLayoutInfo();
                Assert.False(DUIManager.Instance.DesignMode);
                Assert.Equal(document.FilePath, DUIManager.Instance.DocumentPathToLoadAsSelected);
                // DesignMode is set back to true, so later tests that use the shared manager are
                // not affected.
                DUIManager.Instance.DesignMode = true;
            }
        }

        [Fact]
        public void TheUserSettingsFileBringsBackTheRecentFilesAndTheFindOptions()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio", "WF");
            Directory.CreateDirectory(folder);
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                DUIManager.Instance.AddFileToRecentFilesList("Order approval.wfx");
                // Find searches child controls recursively; indexing [0] throws if no control
                // named "uxMatchCase" exists.
                CheckBox matchCase = (CheckBox)DUIManager.Instance.FindReplace.Controls.Find("uxMatchCase", true)[0];
                matchCase.Checked = true;
                try
                {
                    DUIManagerSerializer.SaveUserSettings();
                    // The recent files list and the check box are reset after saving, so the
                    // assertions can only pass if LoadUserSettings brings the values back.
                    DUIManager.Instance.RecentFiles.Clear();
                    matchCase.Checked = false;
                    DUIManagerSerializer.LoadUserSettings();
                }
                finally
                {
                    File.Delete(Path.Combine(folder, "Settings.xml"));
                }
                Assert.Equal("Order approval.wfx", DUIManager.Instance.RecentFiles[0]);
                Assert.True(matchCase.Checked);
            }
        }

        [Fact]
        public void TheOptionsFileBringsBackTheSettings()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            // Setting TabWidth to 3 and the info tip number to tip + 5 before the save, then to 8
            // and tip after it, leaves the values only to be brought back by LoadOptions.
            Settings scripting = BaseProject.Settings["DesignerLayoutTests"];
            scripting.SetValue("TabWidth", 3);
            int tip = WFSettings.Current.CurrentInfoTipNumber;
            WFSettings.Current.CurrentInfoTipNumber = tip + 5;
            // WriteSettings runs before SaveOptions, so the changed info tip number is in what
            // gets saved.
            WFSettings.Current.WriteSettings();
            DUIManagerSerializer.SaveOptions();
            scripting.SetValue("TabWidth", 8);
            WFSettings.Current.CurrentInfoTipNumber = tip;
            try
            {
                DUIManagerSerializer.LoadOptions();
            }
            finally
            {
                // The path deleted is the one CreateSettingsFile returns for "Options.xml".
                File.Delete(CommonWorkflowSR.Files.CreateSettingsFile("Options.xml", null, true, false));
            }
            Assert.Equal(3, scripting.GetValue("TabWidth", 0));
            // The designer's own options come back too.
            Assert.Equal(tip + 5, WFSettings.Current.CurrentInfoTipNumber);
            // The info tip number is set back to its value from before the test.
            WFSettings.Current.CurrentInfoTipNumber = tip;
        }
    }
}
