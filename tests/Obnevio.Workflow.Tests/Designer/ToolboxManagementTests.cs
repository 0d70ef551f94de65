/*
 * Drives the toolbox management dialog against a real ActivityToolbox. The dialog is shown and
 * initialized with the toolbox, the assemblies and the known activity types. Its private list
 * views and handlers are then reached through reflection to act as the user. ApplyChanges is the
 * only step that writes the dialog's state back to the toolbox and to the caller's assembly list.
 * Both facts keep any settings already current and create them only when none exist.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // Managing the toolbox: an activity unchecked in the dialog leaves the toolbox and a known one
    // checked there comes in, both only when the changes are applied.
    public class ToolboxManagementTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void CheckedActivitiesComeInAndUncheckedOnesLeaveOnApply()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var toolbox = new ActivityToolbox();
            var delete = new ActivityTypeInfo(typeof(DeleteEntryActivityProxy));
            // The second type is a visible activity from the same assembly with a data key
            // different from the delete activity's. First throws if the assembly has no such type.
            var other = ActivityTypeInfo.GetActivityTypes(typeof(DeleteEntryActivityProxy).Assembly).First(t => t.IsVisible && t.DataKey != delete.DataKey);
            toolbox.RegisterActivityTypeInfo(delete);
            // Only the delete type is registered before RestoreDefault(false). That is why the
            // delete activity has a toolbox item before the dialog is applied.
            toolbox.RestoreDefault(false);
            var types = new Dictionary<string, ActivityTypeInfo> { { delete.DataKey, delete }, { other.DataKey, other } };
            var assemblies = new List<AssemblyName> { typeof(DeleteEntryActivityProxy).Assembly.GetName() };
            using (var dialog = new ToolboxManagementDialog())
            {
                dialog.Show();
                dialog.Initialize(toolbox, assemblies.AsReadOnly(), new ReadOnlyDictionary<string, ActivityTypeInfo>(types), assemblies.AsReadOnly());
                // uxActivityTypes is a private field read by reflection. Its rows are matched by
                // DisplayName, and Single needs each display name to appear once.
                var list = (ListView)typeof(ToolboxManagementDialog).GetField("uxActivityTypes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                list.Items.Cast<ListViewItem>().Single(i => i.Text == delete.DisplayName).Checked = false;
                list.Items.Cast<ListViewItem>().Single(i => i.Text == other.DisplayName).Checked = true;
                // The delete item is still there after being unchecked, because the check boxes
                // change nothing until ApplyChanges runs.
                Assert.NotNull(toolbox.GetItemRepresentingDataKey(delete.DataKey));
                // ApplyChanges is given the mutable list rather than the read-only wrapper passed
                // to Initialize.
                dialog.ApplyChanges(toolbox, assemblies);
                dialog.Close();
            }
            Assert.Null(toolbox.GetItemRepresentingDataKey(delete.DataKey));
            IToolboxItem added = toolbox.GetItemRepresentingDataKey(other.DataKey);
            Assert.Equal(other.DisplayName, added.Name);
        }

        // An assembly imported again (it is listed already) and then removed is gone from the toolbox's assemblies on apply.
        [Fact]
        public void AnAssemblyImportedAgainThenRemovedIsGoneOnApply()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var toolbox = new ActivityToolbox();
            var delete = new ActivityTypeInfo(typeof(DeleteEntryActivityProxy));
            toolbox.RegisterActivityTypeInfo(delete);
            toolbox.RestoreDefault(false);
            AssemblyName assembly = typeof(DeleteEntryActivityProxy).Assembly.GetName();
            var assemblies = new List<AssemblyName> { assembly };
            using (var dialog = new ToolboxManagementDialog())
            using (var user = new Timer { Interval = 200 })
            {
                dialog.Show();
                // Here only the delete type is known, and the last list passed is empty.
                dialog.Initialize(toolbox, assemblies.AsReadOnly(), new ReadOnlyDictionary<string, ActivityTypeInfo>(new Dictionary<string, ActivityTypeInfo> { { delete.DataKey, delete } }), new List<AssemblyName>().AsReadOnly());
                // ImportAssembly is private and is invoked with the assembly that is already
                // listed and an empty StringBuilder.
                typeof(ToolboxManagementDialog).GetMethod("ImportAssembly", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { assembly, new System.Text.StringBuilder() });
                var rows = (ListView)typeof(ToolboxManagementDialog).GetField("uxAssemblies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                // Rows with a Tag are selected and rows without one are deselected, so the remove
                // acts on the tagged rows only.
                foreach (ListViewItem row in rows.Items)
                    row.Selected = row.Tag != null;
                // The user answers Yes to the warning about removing it.
                user.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Yes);
                user.Start();
                // The click handler is called directly, with a null sender and empty event args.
                typeof(ToolboxManagementDialog).GetMethod("Remove_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, System.EventArgs.Empty });
                dialog.ApplyChanges(toolbox, assemblies);
                dialog.Close();
            }
            // The only assembly, imported a second time and then removed, has left the caller's
            // list.
            Assert.Empty(assemblies);
        }
    }
}
