/*
 * Shows the trustee directories the user is authorized to see and deletes the selected one by
 * sending a DeleteTrusteeDirectory operation to the server. After each deletion the list is
 * rebuilt. The changed flag, set only after a command succeeds, decides the DialogResult when the
 * form closes. The list is first filled in OnLoad, so the connection is queried only when the form
 * is shown.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.DirectoryServices;

namespace Obnevio.Workflow.UI.DirectoryServices
{
    /// <summary>
    /// Lists the trustee directories of the workflow server and removes those the user picks. Closes
    /// with OK once a directory was removed (the callers then list the directories again).
    /// </summary>
    public class TrusteeDirectoryManager : Form
    {
        private readonly WorkflowConnection connection;
        private readonly LfListView uxDirectories = new LfListView { Dock = DockStyle.Fill, View = View.List, MultiSelect = false, FullRowSelect = true };
        /// <summary>
        /// Never reset, so a single successful removal is enough to make Close return OK, even if
        /// later removals fail.
        /// </summary>
        private bool changed;

        public TrusteeDirectoryManager(WorkflowConnection connection)
        {
            this.connection = connection;
            Width = 360;
            Height = 300;
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = CommonWorkflowStrings.Close };
            var remove = new Button { Text = CommonWorkflowStrings.Remove };
            buttons.Controls.Add(close);
            // With right-to-left flow the first button added (Close) sits at the right edge and
            // Remove sits to its left.
            buttons.Controls.Add(remove);
            Controls.Add(uxDirectories);
            Controls.Add(buttons);
            // Escape clicks Close, which runs the same handler and so returns the same result as a
            // click.
            CancelButton = close;
            close.Click += (s, e) => { DialogResult = changed ? DialogResult.OK : DialogResult.Cancel; };
            remove.Click += (s, e) => RemoveSelected();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadDirectories();
        }

        private void LoadDirectories()
        {
            uxDirectories.Items.Clear();
            foreach (TrusteeDirectory directory in connection.Settings.Directories.GetAllAuthorizedItems())
                uxDirectories.Items.Add(new ListViewItem(directory.DisplayName) { Tag = directory });
        }

        private void RemoveSelected()
        {
            // With nothing selected the click does nothing.
            if (uxDirectories.SelectedItems.Count == 0)
                return;
            try
            {
                var directory = (TrusteeDirectory)uxDirectories.SelectedItems[0].Tag;
                var command = new OperationCommand(KnownOperation.DeleteTrusteeDirectory);
                command.SetParameter(ParameterSet.IdParameter, directory.Properties.BackingObject.DirectoryId);
                connection.ExecuteCommand(command);
                // Reached only when ExecuteCommand returns without throwing; on an exception the
                // flag and the list stay as they were, and the error is shown while the form stays
                // open.
                changed = true;
                LoadDirectories();
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }
    }
}
