/*
 * Lists the repository's users, and optionally its groups, plus secured LDAP and domain accounts
 * in a grid so that one trustee can be picked. Setting Connection or ConnectionProfile to a
 * non-null value rebuilds the rows at once. When no Connection is set, a short-lived connection is
 * opened from the profile and disposed afterwards. Each row keeps its trustee in Tag, which
 * SelectedTrustee and the name filter read back. Filtering only changes row visibility, and OK is
 * enabled only while exactly one visible row is selected. ShowGroups has to be set before the
 * connection or profile, because it is read while the rows are built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Project;
using Obnevio.Connection;
using Obnevio.Connection.Properties;
using Obnevio.Workflow.UI;
using System.Diagnostics;

namespace Obnevio.Workflow.UI
{
    public class ChooseTrusteeDialog : AbstractDialogForm
    {
        /// <summary>
        /// Read while rows are built and again in OnShown, where true switches the title, checkbox
        /// and search hint to the trustee texts.
        /// </summary>
        private bool showGroups = true;
        private bool showTypeColumn = true;
        private ConnectionProfile connectionProfile;
        private LFConnection connection;

        private System.ComponentModel.IContainer components;
        private DataGridViewEx uxTrustees;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelp;
        private LinkLabel uxRefreshListLink;
        private SearchTextBox uxFilter;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn uxColumnName;
        private DataGridViewTextBoxColumn uxColumnType;
        private CheckBox uxHideDomainAccounts;

        public ChooseTrusteeDialog()
        {
            this.InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (this.ShowGroups)
            {
                this.Text = Obnevio.Connection.Properties.Resources.ChooseTrustee_Title_Trustee;
                this.uxHideDomainAccounts.Text = Obnevio.Connection.Properties.Resources.ChooseTrustee_OnlyObnevio_Trustee;
                this.uxFilter.Instructions = Obnevio.Connection.Properties.Resources.ChooseTrustee_Search_Trustee;
            }


        }

        public ConnectionProfile ConnectionProfile
        {
            get
            {
                return connectionProfile;
            }
            set
            {
                connectionProfile = value;
                if (value != null)
                {
                    // The rows are rebuilt immediately; if Connection is also set, RefreshRows
                    // uses it instead of the profile.
                    RefreshRows();
                }
            }
        }

        public LFConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                this.connection = value;
                if (value != null)
                {
                    // Setting null does not refresh, so the rows from the previous source stay in
                    // the grid.
                    RefreshRows();
                }
            }
        }


        public ILFSecurableTrustee SelectedTrustee
        {
            get
            {
                if (uxTrustees.SelectedRows.Count == 0)
                {
                    return null;
                }
                // Tag holds the trustee that built the row, so the cast returns that object
                // directly.
                return (ILFSecurableTrustee)this.uxTrustees.SelectedRows[0].Tag;
            }
        }

        public bool ShowGroups
        {
            get
            {
                return this.showGroups;
            }
            set
            {
                this.showGroups = value;
            }
        }

        public bool ShowTypeColumn
        {
            get
            {
                return this.showTypeColumn;
            }
            set
            {
                this.showTypeColumn = value;
                // The type cells are still filled and still read by FilterRows while this column
                // is hidden.
                this.uxColumnType.Visible = value;
            }
        }


        public void SelectTrustee(string name)
        {
            // Only the first name match, compared ignoring case, is selected; with no match the
            // selection is left as it was.
            foreach (DataGridViewRow row in uxTrustees.Rows)
            {
                if (String.Equals(((ILFSecurableTrustee)row.Tag).Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    // In full-row selection mode this selects the whole row, which raises
                    // SelectionChanged and so updates OK.
                    row.Cells[0].Selected = true;
                    break;
                }
            }
        }

        void RefreshRows()
        {
            this.uxTrustees.Rows.Clear();
            // Update repaints the emptied grid before the slow repository calls, which run under
            // the wait cursor.
            this.uxTrustees.Update();
            Cursor.Current = Cursors.WaitCursor;

            LFConnection conn = this.Connection;
            bool disposeConnection = false;
            if (conn == null)
            {
                if (this.ConnectionProfile == null) throw WER.NewArgumentNullException("ConnectionProfile");
                conn = LFConnection.OpenConnection(this.ConnectionProfile.ToConnectionInfo());
                // Only a connection opened here is disposed in the finally block; a connection
                // passed in through Connection is left open.
                disposeConnection = true;
            }

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                LFDatabase db = conn.Repository;

                List<ILFSecurableTrustee> securableTrustees = new List<ILFSecurableTrustee>();
                securableTrustees.AddRange(db.GetAllUsers());
                sw.Restart();

                if (this.ShowGroups)
                {
                    securableTrustees.AddRange(db.GetAllGroups());
                    sw.Restart();
                }

                using (LFSecuredLDAPAccountCollection ldapAccounts = db.GetAllSecuredLDAPAccounts())
                {
                    if (ldapAccounts != null)
                    {
                        // These account collections are read from index 1 through Count.
                        for (int i = 1; i <= ldapAccounts.Count; i++)
                        {
                            ILFSecurableTrustee ithAccount = ldapAccounts[i];
                            // Users are always added; LDAP groups are added only when ShowGroups
                            // is true.
                            if (ithAccount.IsUser || this.ShowGroups)
                            {
                                securableTrustees.Add(ithAccount);
                            }
                        }
                    }
                }
                sw.Restart();

                using (LFSecuredDomainAccountCollection domainAccounts = db.GetSecuredDomainAccounts())
                {
                    for (int i = 1; i <= domainAccounts.Count; i++)
                    {
                        ILFSecurableTrustee ithAccount = domainAccounts[i];
                        // Domain groups appear only with ShowGroups, as LDAP groups above do.
                        if (ithAccount.IsUser || this.ShowGroups)
                        {
                            securableTrustees.Add(ithAccount);
                        }
                    }
                }
                sw.Restart();

                foreach (ILFSecurableTrustee securableTrustee in securableTrustees)
                {
                    try
                    {

                        string trusteeType = string.Empty;
                        // Domain and LDAP accounts share one label, so the hide checkbox, which
                        // compares against that label, hides both kinds. For example, an LDAP user
                        // gets the DomainAccount string and a plain repository group gets the
                        // Group string.
                        if (securableTrustee.TrusteeType == LFTrusteeType.Domain || securableTrustee.TrusteeType == LFTrusteeType.LDAP)
                        {
                            trusteeType = CommonWorkflowStrings.DomainAccount;
                        }
                        else if (securableTrustee.TrusteeType == LFTrusteeType.LFDS)
                        {
                            trusteeType = "LFDS";
                        }
                        else
                        {
                            trusteeType = securableTrustee.IsUser ? CommonWorkflowStrings.User : CommonWorkflowStrings.Group;
                        }

                        DataGridViewRow row = new DataGridViewRow();
                        row.CreateCells(this.uxTrustees, securableTrustee.Name, trusteeType);
                        row.Tag = securableTrustee;
                        this.uxTrustees.Rows.Add(row);
                    }
                    catch (Exception)
                    {
                    }
                }
                sw.Restart();
                // The current filter text and checkbox are reapplied to the fresh rows before OK
                // is re-evaluated.
                FilterRows();
                sw.Restart();
                RefreshUI();
                sw.Restart();

            }
            finally
            {
                Cursor.Current = Cursors.Default;

                if (disposeConnection)
                {
                    conn.Dispose();
                }
            }
        }

        void RefreshUI()
        {
            // Filtering can hide the selected row, so having a selection is not enough on its own
            // to enable OK.
            this.uxOK.Enabled = uxTrustees.SelectedRows.Count == 1 && uxTrustees.SelectedRows[0].Visible;
        }

        private void uxRefreshListLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The list refreshes only when a profile exists; with only a Connection set, the link
            // does nothing.
            if (ConnectionProfile != null)
            {
                RefreshRows();
            }
        }

        private void uxFilter_SearchTextChanged(object sender, EventArgs e)
        {
            FilterRows();
            this.RefreshUI();
        }

        private void FilterRows()
        {
            if (String.IsNullOrWhiteSpace(uxFilter.Text))
            {
                foreach (DataGridViewRow row in uxTrustees.Rows)
                {
                    // With blank filter text, every row shows unless the hide box is checked and
                    // the row's type cell holds the domain label.
                    row.Visible = !uxHideDomainAccounts.Checked || (string)row.Cells[uxColumnType.Index].Value != CommonWorkflowStrings.DomainAccount;
                }
            }
            else
            {
                string filterText = uxFilter.Text.ToLower();
                bool showRow;

                foreach (DataGridViewRow row in uxTrustees.Rows)
                {
                    // This is a substring match that ignores case: the filter "ad" shows both
                    // "Admin" and "ReadOnly".
                    showRow = ((ILFSecurableTrustee)row.Tag).Name.IndexOf(uxFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0;
                    row.Visible = showRow && (!uxHideDomainAccounts.Checked || (string)row.Cells[uxColumnType.Index].Value != CommonWorkflowStrings.DomainAccount);
                }
            }
        }

        private void uxTrustees_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the column header, so double-clicks on the header are ignored.
            if (e.RowIndex != -1)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void uxTrustees_SelectionChanged(object sender, EventArgs e)
        {
            RefreshUI();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter in the grid with a row selected closes with OK. Other keys go to the base
            // class, where the AcceptButton can handle Enter.
            if (keyData == Keys.Return && this.uxTrustees.Focused && uxTrustees.SelectedRows.Count > 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return true;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        private void uxHideDomainAccounts_CheckedChanged(object sender, EventArgs e)
        {
            FilterRows();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseTrusteeDialog));
            this.uxTrustees = new DataGridViewEx();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelp = new Button();
            this.uxRefreshListLink = new LinkLabel();
            this.uxFilter = new SearchTextBox();
            this.uxHideDomainAccounts = new CheckBox();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.uxColumnName = new DataGridViewTextBoxColumn();
            this.uxColumnType = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxTrustees)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTrustees
            // 
            this.uxTrustees.AllowUserToAddRows = false;
            this.uxTrustees.AllowUserToDeleteRows = false;
            this.uxTrustees.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxTrustees, "uxTrustees");
            this.uxTrustees.BackgroundColor = Color.White;
            this.uxTrustees.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.uxTrustees.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTrustees.Columns.AddRange(new DataGridViewColumn[] {
                this.uxColumnName,
                this.uxColumnType});
            this.uxTrustees.CustomSecondarySortColumn = null;
            this.uxTrustees.CustomSecondarySortDescending = true;
            this.uxTrustees.CustomSortColumn = null;
            this.uxTrustees.CustomSortDescending = true;
            this.uxTrustees.DefaultCustomSortOrder = SortOrder.Descending;
            this.uxTrustees.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.uxTrustees.MultiSelect = false;
            this.uxTrustees.Name = "uxTrustees";
            this.uxTrustees.RowHeadersVisible = false;
            this.uxTrustees.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.uxTrustees.StandardTab = true;
            this.uxTrustees.CellDoubleClick += new DataGridViewCellEventHandler(this.uxTrustees_CellDoubleClick);
            this.uxTrustees.SelectionChanged += new EventHandler(this.uxTrustees_SelectionChanged);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxRefreshListLink
            // 
            resources.ApplyResources(this.uxRefreshListLink, "uxRefreshListLink");
            this.uxRefreshListLink.Name = "uxRefreshListLink";
            this.uxRefreshListLink.TabStop = true;
            this.uxRefreshListLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uxRefreshListLink_LinkClicked);
            // 
            // uxFilter
            // 
            this.uxFilter.AutoCompleteMode = AutoCompleteMode.None;
            this.uxFilter.AutoCompleteSource = AutoCompleteSource.None;
            this.uxFilter.BackColor = SystemColors.Window;
            resources.ApplyResources(this.uxFilter, "uxFilter");
            this.uxFilter.InstructionsColor = SystemColors.GrayText;
            this.uxFilter.Name = "uxFilter";
            this.uxFilter.RightToLeftLayout = false;
            this.uxFilter.SearchTextChanged += new EventHandler(this.uxFilter_SearchTextChanged);
            // 
            // uxHideDomainAccounts
            // 
            resources.ApplyResources(this.uxHideDomainAccounts, "uxHideDomainAccounts");
            this.uxHideDomainAccounts.AutoEllipsis = true;
            this.uxHideDomainAccounts.Name = "uxHideDomainAccounts";
            this.uxHideDomainAccounts.UseVisualStyleBackColor = true;
            this.uxHideDomainAccounts.CheckedChanged += new EventHandler(this.uxHideDomainAccounts_CheckedChanged);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // uxColumnName
            // 
            this.uxColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            // 
            // uxColumnType
            // 
            resources.ApplyResources(this.uxColumnType, "uxColumnType");
            this.uxColumnType.Name = "uxColumnType";
            // 
            // ChooseTrusteeDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHideDomainAccounts);
            this.Controls.Add(this.uxFilter);
            this.Controls.Add(this.uxRefreshListLink);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxTrustees);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Selecting a User for Activities";
            this.Name = "ChooseTrusteeDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxTrustees)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
