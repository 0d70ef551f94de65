/*
 * Drives modal dialogs by playing the user from a WinForms Timer whose ticks arrive inside the
 * dialog's own message loop. Each handler finds the open dialog, reads or changes its controls,
 * then closes it, which lets the blocking PerformClick or ShowDialog call return. The first test
 * opens Options from the main menu item found by All's recursive walk. The second clicks Add in
 * Manage profiles, fills the editor that opens, and reads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.Options;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // Tools > Options: the designer's option pages (the types of its assembly that load) open on the general page,
    // which shows the settings and gives back those the user changed when OK is clicked; its Manage profiles lists
    // the profiles added there.
    public class OptionsTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void AChangeOnTheGeneralPageReachesTheSettingsWhenApplied()
        {
            // Set to 3 so the page's counter should show "3" before the change.
            WFSettings.Current = new WFSettings { RecentFilesToShow = 3 };
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                var shown = new List<string>();
                var user = new Timer { Interval = 200 };
                user.Tick += (s, e) =>
                {
                    OptionsDialog dialog = Application.OpenForms.OfType<OptionsDialog>().FirstOrDefault();
                    // Ticks that come before the dialog appears do nothing and leave the timer
                    // running.
                    if (dialog == null)
                        return;
                    // Stopped first so the changes and the OK click happen only once.
                    user.Stop();
                    shown.AddRange(dialog.Pages.Select(page => page.GetType().Name));
                    var count = (NumericUpDown)dialog.CurrentPage.Controls.Find("uxRecentFilesCount", true).Single();
                    shown.Add(count.Value.ToString());
                    count.Value = 7;
                    shown.Add(dialog.CurrentPage.IsDirty.ToString());
                    // OK ends the dialog's loop, and the click at the menu item returns.
                    dialog.AcceptButton.PerformClick();
                };
                user.Start();
                string description = BaseProject.CommandManager["Tools.Options"].Description;
                // The Options item is the menu entry whose tooltip equals the command's
                // description, at any depth of the menus.
                All(form.MainMenuStrip.Items).Single(i => i.ToolTipText == description).PerformClick();
                user.Dispose();

                // Sorted ordinally because the page order is not asserted: "3" < "CanvasOptions" <
                // "DUIOptions" < "True", since '3' < 'C' < 'D' < 'T'.
                Assert.Equal(new[] { "3", "CanvasOptions", "DUIOptions", "True" }, shown.OrderBy(t => t, System.StringComparer.Ordinal).ToArray());
                // The 7 typed on the page reaches the settings through the OK click.
                Assert.Equal(7, WFSettings.Current.RecentFilesToShow);
            }
        }

        // Manage profiles: a profile added there (the editor's profile, once it validated) is listed with the others
        // before OK saves them all.
        [Fact]
        public void AProfileAddedInManageProfilesIsListed()
        {
            using (ConnectionProfileMgrDlg dialog = new ConnectionProfileMgrDlg())
            {
                var listed = new List<string>();
                var user = new Timer { Interval = 200 };
                user.Tick += (s, e) =>
                {
                    ConnectionProfileEditor editor = Application.OpenForms.OfType<ConnectionProfileEditor>().FirstOrDefault();
                    // The editor only exists while the Add click below runs; it is given a profile
                    // and closed with OK.
                    if (editor != null)
                    {
                        editor.Profile = new Obnevio.Connection.ConnectionProfile("Added here", "localhost", "Repo1", "admin", "secret");
                        editor.DialogResult = DialogResult.OK;
                    }
                    else if (listed.Count == 0 && dialog.Visible)
                    {
                        // Marks Add as done so that later ticks, which see this count above zero,
                        // don't click it again; the marker doesn't start with "Added here".
                        listed.Add("shown");
                        // Clicked once this tick is over: Mono's timer doesn't tick again while its handler runs (here, the editor's loop).
                        dialog.BeginInvoke((Action)(() =>
                        {
                            // The editor opens modally here, and its loop lets the timer tick into
                            // the editor branch. The list is read only after the editor closes.
                            CanvasDocumentTests.Find<Button>(dialog).Single(b => b.Text == "Add").PerformClick();
                            listed.AddRange(CanvasDocumentTests.Find<ListBox>(dialog).Single().Items.Cast<object>().Select(item => item.ToString()));
                            // Cancel ends ShowDialog below.
                            dialog.DialogResult = DialogResult.Cancel;
                        }));
                    }
                };
                user.Start();
                dialog.ShowDialog();
                user.Dispose();
                // Matched by prefix because an item's text may add more after the profile name.
                Assert.Contains(listed, item => item.StartsWith("Added here"));
            }
        }

        /// <summary>
        /// Depth-first: each menu item, then everything under it; items that are not menu items,
        /// and anything beneath them, are skipped.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items)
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
