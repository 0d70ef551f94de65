/*
 * Shows a modal dialog that lists the trustee directories the default workflow connection reports
 * as authorized, and opens a configuration dialog for the chosen one. On load the list is filled,
 * each item's Tag holds its TrusteeDirectory, and the first item is selected. A single click
 * (activation is OneClick), a double-click, or Enter or Space in the focused list all send the
 * first selected item to ConfigureDirectory. The Manage button opens a directory manager on its
 * own connection and reloads the list only when that manager returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
    public class UserProviderConfiguration : Form
    {
        private System.ComponentModel.IContainer components;
        private Button uxClose;
        private Label label1;
        private Button uxHelp;
        private Obnevio.UI.LfListView uxTrusteeDirectories;
        private ColumnHeader uxToken;
        private Button uxManage;
        /// <summary>
        /// Topic name passed by ShowHelp, so F1 and the Help button open the same page.
        /// </summary>
        private string helpTopic = "Defining Trustee Information";

        public UserProviderConfiguration()
        {
            InitializeComponent();
        }

        #region Protected Methods

        /// <summary>
        /// Unregistering from LfHelpProvider runs whether or not disposing is true, before the
        /// designer components are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the event handled keeps F1 from also reaching parent handlers;
            // ShowHelp(false) reports the source as Control rather than Button.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // If loading fails, LoadDirectories reports the error and closes the form during load.
            LoadDirectories();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // only intercept for enter/space if the list view has focus
            if (uxTrusteeDirectories.ContainsFocus && uxTrusteeDirectories.SelectedItems.Count > 0)
            {
                // Other keys, and Enter with an empty selection or focus elsewhere, go to the base
                // handler, where Enter triggers AcceptButton and closes the dialog.
                if (keyData == Keys.Enter || keyData == Keys.Space)
                {
                    ConfigureDirectory(uxTrusteeDirectories.SelectedItems[0]);
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion Protected Methods

        #region Private Methods

        private void ConfigureDirectory(ListViewItem item)
        {
            Cursor = Cursors.WaitCursor;
            // DoEvents lets the wait cursor paint before the profile processing blocks the UI
            // thread.
            Application.DoEvents();

            try
            {
                // An item whose Tag is not a TrusteeDirectory does nothing.
                TrusteeDirectory displayedEntity = item.Tag as TrusteeDirectory;
                if (displayedEntity != null)
                {
                    using (WorkflowUserSearchDialog uiProviderConfigDialog = new WorkflowUserSearchDialog())
                    {
                        uiProviderConfigDialog.SingleProfileMode = false;

                        // An empty list and null are handed to the helper, which prepares the
                        // dialog for this one directory.
                        List<Obnevio.Connection.ConnectionProfile> allProfiles = new List<Obnevio.Connection.ConnectionProfile>();
                        WorkflowUserSearchDialog.ProcessProfilesForSingleDirectoryConfiguration(
                            uiProviderConfigDialog, 
                            displayedEntity, 
                            allProfiles, 
                            null);

                        uiProviderConfigDialog.SelectedProvider = displayedEntity;

                        uiProviderConfigDialog.FolderBrowse += WorkflowUserSearchDialog.DefaultFolderBrowserHandler;
                        // The cursor is reset before the modal dialog so it is not a wait cursor
                        // while the user works in it.
                        Cursor = Cursors.Default;
                        uiProviderConfigDialog.ShowDialogRtl(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while building or showing the dialog are reported here and the list is
                // left unchanged.
                ShortErrorDialog.ShowDialog(ex, this);
            }
            // Also resets the cursor on the error path and when the Tag check fails.
            Cursor = Cursors.Default;
        }

        private void HandleHelpClicked(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        /// <summary>
        /// Both activation handlers ignore an empty selection and configure only the first selected
        /// item.
        /// </summary>
        private void HandleItemActivated(object sender, EventArgs e)
        {
            if (uxTrusteeDirectories.SelectedItems.Count > 0)
            {
                ConfigureDirectory(uxTrusteeDirectories.SelectedItems[0]);
            }
        }

        private void HandleTrusteeDirectoriesDoubleClicked(object sender, EventArgs e)
        {
            if (uxTrusteeDirectories.SelectedItems.Count > 0)
            {
                ConfigureDirectory(uxTrusteeDirectories.SelectedItems[0]);
            }
        }

        private void LoadDirectories()
        {
            try
            {
                // The connection is disposed after enumeration, while the items keep their
                // directory objects.
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    foreach (TrusteeDirectory trusteeDirectory in connection.Settings.Directories.GetAllAuthorizedItems())
                    {
                        ListViewItem item = new ListViewItem(trusteeDirectory.DisplayName);
                        item.Tag = trusteeDirectory;
                        uxTrusteeDirectories.Items.Add(item);
                    }
                }
                if (uxTrusteeDirectories.Items.Count > 0)
                {
                    // Preselecting the first item lets Enter or Space configure it without a
                    // click.
                    uxTrusteeDirectories.Items[0].Selected = true;
                }
                // With the header hidden, the single column is sized to its widest display name.
                uxToken.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            catch (Exception ex)
            {
                DUIManager.Instance.ShowException(ex);
                Close();
            }
        }

        private void RefreshDirectories()
        {
            // LoadDirectories only appends, so clearing first prevents duplicate entries.
            uxTrusteeDirectories.Items.Clear();
            LoadDirectories();
            uxTrusteeDirectories.Refresh();
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.Control, null);
        }

        private void uxManage_Click(object sender, EventArgs e)
        {
            using (WorkflowConnection currentConnection = WorkflowConnection.CreateDefaultConnection())
            {
                // The manager gets a fresh connection that is disposed once it closes.
                using (Obnevio.Workflow.UI.DirectoryServices.TrusteeDirectoryManager d = new Obnevio.Workflow.UI.DirectoryServices.TrusteeDirectoryManager(currentConnection))
                {
                    if (d.ShowDialog(this) == DialogResult.OK)
                    {
                        RefreshDirectories();
                    }
                }
            }
        }

        private void uxTrusteeDirectories_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem selectedItem = uxTrusteeDirectories.GetItemAt(e.X, e.Y);

            // GetItemAt can return the row under the pointer; the Bounds check shows the hand
            // cursor only inside the item's bounds.
            uxTrusteeDirectories.Cursor = selectedItem != null && selectedItem.Bounds.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
        }

        #endregion Private Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// uxClose is both AcceptButton and CancelButton with DialogResult OK, so Enter and Escape
        /// both close the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserProviderConfiguration));
            this.uxClose = new Button();
            this.label1 = new Label();
            this.uxHelp = new Button();
            this.uxTrusteeDirectories = new Obnevio.UI.LfListView();
            this.uxToken = new ColumnHeader();
            this.uxManage = new Button();
            this.SuspendLayout();
            // 
            // uxClose
            // 
            resources.ApplyResources(this.uxClose, "uxClose");
            this.uxClose.DialogResult = DialogResult.OK;
            this.uxClose.Name = "uxClose";
            this.uxClose.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.HandleHelpClicked);
            // 
            // uxTrusteeDirectories
            // 
            this.uxTrusteeDirectories.Activation = ItemActivation.OneClick;
            resources.ApplyResources(this.uxTrusteeDirectories, "uxTrusteeDirectories");
            this.uxTrusteeDirectories.Columns.AddRange(new ColumnHeader[] {
            this.uxToken});
            this.uxTrusteeDirectories.ForeColor = Color.Blue;
            this.uxTrusteeDirectories.FullRowSelect = true;
            this.uxTrusteeDirectories.HeaderStyle = ColumnHeaderStyle.None;
            this.uxTrusteeDirectories.Name = "uxTrusteeDirectories";
            this.uxTrusteeDirectories.ReadOnly = false;
            this.uxTrusteeDirectories.UseCompatibleStateImageBehavior = false;
            this.uxTrusteeDirectories.View = View.Details;
            this.uxTrusteeDirectories.ItemActivate += new EventHandler(this.HandleItemActivated);
            this.uxTrusteeDirectories.DoubleClick += new EventHandler(this.HandleTrusteeDirectoriesDoubleClicked);
            this.uxTrusteeDirectories.MouseMove += new MouseEventHandler(this.uxTrusteeDirectories_MouseMove);
            // 
            // uxToken
            // 
            resources.ApplyResources(this.uxToken, "uxToken");
            // 
            // uxManage
            // 
            resources.ApplyResources(this.uxManage, "uxManage");
            this.uxManage.Name = "uxManage";
            this.uxManage.UseVisualStyleBackColor = true;
            this.uxManage.Click += new EventHandler(this.uxManage_Click);
            // 
            // UserProviderConfiguration
            // 
            this.AcceptButton = this.uxClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxClose;
            this.Controls.Add(this.uxManage);
            this.Controls.Add(this.uxTrusteeDirectories);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxClose);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserProviderConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
