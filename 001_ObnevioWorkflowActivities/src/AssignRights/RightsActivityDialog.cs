/*
 * Shows and edits an AssignRightsOptions object for an assign-rights workflow activity. The form
 * has a trustee box, a grid of access rights with Allow and Deny check boxes, a scope list, an
 * inherit flag, and a choice between assigning and removing rights. The caller sets Options before
 * showing the form. OnLoad copies those options into the controls, the grid click handler keeps
 * related rights consistent while the user edits, and btnOK_Click writes the control state back
 * into the same Options object. The connection profile comes from the activity proxy and is passed
 * to the trustee box when it asks for one.
 */
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.AssignRights
{
    /// <summary>
    /// Assign Rights Options dialog
    /// </summary>
    public class RightsActivityDialog : Form, IConnectionProfile
    {
        /// <summary>
        /// Design-time context and service provider. They are set only by the two-argument
        /// constructor, so they stay null when the parameterless constructor is used.
        /// </summary>
        private ITypeDescriptorContext context;
        private IServiceProvider provider;
        /// <summary>
        /// Repository connection read from the activity proxy. OnLoad refuses to open the dialog
        /// unless it has both a server and a repository.
        /// </summary>
        private ConnectionProfile connectionProfile;
        /// <summary>
        /// Options being edited. The dialog writes into this same object rather than a copy. It
        /// must be set through Options before the form loads, because OnLoad reads it without a
        /// null check.
        /// </summary>
        private AssignRightsOptions options;
        /// <summary>
        /// Maps each access right to its grid label, "Description (Name)". Rows are added in the
        /// order this map is enumerated, and the click handler refers to those rows by index.
        /// </summary>
        private Dictionary<LFAccessRight, string> rights;
        /// <summary>
        /// When true, SetAssignRightsEnabled locks the rights grid, the bulk buttons, the scope and
        /// the inherit flag, whichever radio button is selected.
        /// </summary>
        private bool readOnly = false;

        private IContainer components;
        private Label uxUserLabel;
        private DataGridView uxRightsList;
        private Button uxAllowAll;
        private Button uxClearAll;
        private Button uxDenyAll;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelp;
        private LfWhiteComboBox uxScope;
        private RadioButton uxAssignRights;
        private RadioButton uxRemoveRights;
        private RtlGroupBox uxRightsContainer;
        private CheckBox uxInherit;
        private Label uxScopeLabel;
        private DataGridViewTextBoxColumn uxColumnRights;
        private DataGridViewLfCheckBoxColumn uxColumnAllow;
        private DataGridViewLfCheckBoxColumn uxColumnDeny;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private TrusteeTokenTextboxWithBrowserControl uxUser;

        private string helpTopic = "Rights Options";

        /// <summary>
        /// Because this constructor sets no context and no connection profile, OnLoad shows the
        /// connection error and cancels.
        /// </summary>
        public RightsActivityDialog()
        {
            InitializeComponent();
            InitializeRightsMaps();

            uxUser.RequestConnectionProfile += new EventHandler<RequestEventArgs<ConnectionProfile>>(
                NeedConnectionProfile);
        }

        /// <summary>
        /// The context instance is expected to be an AssignRightsActivityProxy. Its connection
        /// profile is captured here, and its tokens are offered to the trustee box.
        /// </summary>
        public RightsActivityDialog(ITypeDescriptorContext context, IServiceProvider provider)
        {
            InitializeComponent();

            // Set after InitializeComponent so that the left-aligned header of the Rights column
            // overrides the centered header style the designer applies to all columns.
            uxColumnRights.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            this.context = context;
            this.provider = provider;

            InitializeRightsMaps();

            if (!(this.context.Instance is AssignRightsActivityProxy))
            {
                WER.NewNotSupportedException();
            }

            // Get the activity object and get the context parameters.
            AssignRightsActivityProxy activityObject = this.context.Instance as AssignRightsActivityProxy;
            connectionProfile = activityObject.ConnectionProfile;
            this.uxUser.SetProxyTokens(activityObject, TokenMetaTypes.Any, TokenMetaTypes.String);

            // The trustee box raises this event when it needs a connection, for example to browse
            // users. NeedConnectionProfile answers it.
            this.uxUser.RequestConnectionProfile += new EventHandler<RequestEventArgs<ConnectionProfile>>(
                NeedConnectionProfile);
        }

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the dialog is read only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // The field is stored before SetAssignRightsEnabled runs, because that method
                // reads ReadOnly to decide whether the grid can be edited.
                readOnly = value;
                SetAssignRightsEnabled(this.uxAssignRights.Checked);
                uxAssignRights.Enabled = !this.ReadOnly;
                uxRemoveRights.Enabled = !this.ReadOnly;
                uxUser.ReadOnly = this.ReadOnly;
            }
        }

        /// <summary>
        /// Linear search through options.AccessRights that returns the first entry for the right.
        /// It throws if AccessRights is null, which is why OnLoad checks for null before calling
        /// it.
        /// </summary>
        private bool TryGetRight(LFAccessRight ar, out AccessRightInformation arInformation)
        {
            foreach (AccessRightInformation temp in this.options.AccessRights)
            {
                if (temp.AccessRight == ar)
                {
                    arInformation = temp;
                    return true;
                }
            }

            arInformation = null;
            return false;
        }

        /// <summary>
        /// Called when the dialog loads.
        /// </summary>
        /// <param name="e">class containing event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // A missing profile, server or repository shows an error and closes the form with
            // Cancel. None of the controls is filled in that case.
            if (this.connectionProfile == null || string.IsNullOrEmpty(this.connectionProfile.Server)
                || string.IsNullOrEmpty(this.connectionProfile.Repository))
            {
                RtlMessageBox.ShowError(
                    this,
                    ActivityWarnings.ConnectionProfileNeeded,
                    Text);

                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            this.uxUser.Value = options.Trustee;

            // Builds one row for every right in the map. The row Tag holds the LFAccessRight so
            // btnOK_Click can map the row back. Rights that are missing from the saved options
            // start with both boxes cleared.
            foreach (KeyValuePair<LFAccessRight, string> kvp in this.rights)
            {
                var rowAdd = new DataGridViewRow();
                rowAdd.Tag = kvp.Key;

                AccessRightInformation ari;
                if (this.options.AccessRights != null && this.TryGetRight(kvp.Key, out ari))
                {
                    // Cell values follow the column order: label, then Allow (cell 1), then Deny
                    // (cell 2).
                    rowAdd.CreateCells(this.uxRightsList, kvp.Value,
                                        ari.Allow ? true : false,
                                        ari.Deny ? true : false);
                }
                else
                {
                    rowAdd.CreateCells(this.uxRightsList, kvp.Value, false, false);
                }

                this.uxRightsList.Rows.Add(rowAdd);
            }

            // Nine scope choices. Each pairs an LFEntryAceScope value with its localized label.
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.Total, ObnevioResources.Scope_Total));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.Folders, ObnevioResources.Scope_Folders));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.Immediate, ObnevioResources.Scope_Immediate));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.NotEntry, ObnevioResources.Scope_Not_Entry));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.FoldersOnly, ObnevioResources.Scope_Folders_Only));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.DocsOnly, ObnevioResources.Scope_Docs_Only));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.ImmediateChildren, ObnevioResources.Scope_Immediate_Children));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.ImmediateDocuments, ObnevioResources.Scope_Immediate_Documents));
            this.uxScope.Items.Add(new Display<LFEntryAceScope>(LFEntryAceScope.EntryOnly, ObnevioResources.Scope_Entry_Only));

            // Options store the scope as an int, so each enum value is cast for the comparison. If
            // nothing matches, no item is selected, and btnOK_Click then leaves AceScope
            // unchanged.
            foreach (Display<LFEntryAceScope> tempScope in this.uxScope.Items)
            {
                if ((int)tempScope.Value == this.options.AceScope)
                {
                    this.uxScope.SelectedItem = tempScope;
                    break;
                }
            }

            // Both radio buttons are set explicitly, and the matrix enable state is applied
            // directly. Setting Checked does not raise CheckedChanged when the value does not
            // change, so the handler alone could miss it.
            this.uxAssignRights.Checked = this.options.AddRights;
            this.uxRemoveRights.Checked = !this.options.AddRights;
            this.SetAssignRightsEnabled(this.options.AddRights);
            this.uxInherit.Checked = this.options.InheritRights;

            base.OnLoad(e);
        }

        /// <summary>
        /// Entries are added one by one and the grid follows the map's enumeration order.
        /// Reordering, adding or removing entries here moves the row indices that
        /// uxRightsList_CellContentClick hard-codes.
        /// </summary>
        private void InitializeRightsMaps()
        {
            this.rights = new Dictionary<LFAccessRight, string>();
            this.rights.Add(LFAccessRight.Browse, string.Format("{0} ({1})", ObnevioResources.AccessRight_Browse_Desc, ObnevioResources.AccessRight_Browse));
            this.rights.Add(LFAccessRight.ReadContents, string.Format("{0} ({1})", ObnevioResources.AccessRight_ReadContents_Desc, ObnevioResources.AccessRight_ReadContents));
            this.rights.Add(LFAccessRight.ModifyContents, string.Format("{0} ({1})", ObnevioResources.AccessRight_ModifyContents_Desc, ObnevioResources.AccessRight_ModifyContents));
            this.rights.Add(LFAccessRight.AddPage, string.Format("{0} ({1})", ObnevioResources.AccessRight_AddPage_Desc, ObnevioResources.AccessRight_AddPage));
            this.rights.Add(LFAccessRight.Delete, string.Format("{0} ({1})", ObnevioResources.AccessRight_Delete_Desc, ObnevioResources.AccessRight_Delete));
            this.rights.Add(LFAccessRight.RenameEntry, string.Format("{0} ({1})", ObnevioResources.AccessRight_Rename_Desc, ObnevioResources.AccessRight_Rename));
            this.rights.Add(LFAccessRight.RemovePage, string.Format("{0} ({1})", ObnevioResources.AccessRight_RemovePage_Desc, ObnevioResources.AccessRight_RemovePage));
            this.rights.Add(LFAccessRight.SeeAnnotation, string.Format("{0} ({1})", ObnevioResources.AccessRight_SeeAnnotation_Desc, ObnevioResources.AccessRight_SeeAnnotation));
            this.rights.Add(LFAccessRight.Annotate, string.Format("{0} ({1})", ObnevioResources.AccessRight_Annotate_Desc, ObnevioResources.AccessRight_Annotate));
            this.rights.Add(LFAccessRight.SeeThroughRedaction, string.Format("{0} ({1})", ObnevioResources.AccessRight_SeeThroughRedaction_Desc, ObnevioResources.AccessRight_SeeThroughRedaction));
            this.rights.Add(LFAccessRight.WriteMetadata, string.Format("{0} ({1})", ObnevioResources.AccessRight_WriteMetadata_Desc, ObnevioResources.AccessRight_WriteMetadata));
            this.rights.Add(LFAccessRight.CreateDoc, string.Format("{0} ({1})", ObnevioResources.AccessRight_CreateDoc_Desc, ObnevioResources.AccessRight_CreateDoc));
            this.rights.Add(LFAccessRight.CreateFolder, string.Format("{0} ({1})", ObnevioResources.AccessRight_CreateFolder_Desc, ObnevioResources.AccessRight_CreateFolder));
            this.rights.Add(LFAccessRight.ReadAcl, string.Format("{0} ({1})", ObnevioResources.AccessRight_ReadAcl_Desc, ObnevioResources.AccessRight_ReadAcl));
            this.rights.Add(LFAccessRight.WriteAcl, string.Format("{0} ({1})", ObnevioResources.AccessRight_WriteAcl_Desc, ObnevioResources.AccessRight_WriteAcl));
            this.rights.Add(LFAccessRight.WriteOwner, string.Format("{0} ({1})", ObnevioResources.AccessRight_WriteOwner_Desc, ObnevioResources.AccessRight_WriteOwner));
            this.rights.Add(LFAccessRight.SetReviewDate, string.Format("{0} ({1})", ObnevioResources.AccessRight_SetReviewDate_Desc, ObnevioResources.AccessRight_SetReviewDate));
            this.rights.Add(LFAccessRight.Freeze, string.Format("{0} ({1})", ObnevioResources.AccessRight_Freeze_Desc, ObnevioResources.AccessRight_Freeze));
            this.rights.Add(LFAccessRight.SetEventDate, string.Format("{0} ({1})", ObnevioResources.AccessRight_SetEventDate_Desc, ObnevioResources.AccessRight_SetEventDate));
            this.rights.Add(LFAccessRight.Close, string.Format("{0} ({1})", ObnevioResources.AccessRight_Close_Desc, ObnevioResources.AccessRight_Close));
        }

        /// <summary>
        /// Gets connection information.
        /// </summary>
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                return this.connectionProfile;
            }
        }

        /// <summary>
        /// Button click event handler that occurs when
        /// the Allow All button is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void buttonAllowAll_Click(object sender, EventArgs e)
        {
            // Cell 1 is Allow and cell 2 is Deny. Each bulk button sets both cells in every row,
            // so a row never ends up with both boxes checked.
            foreach (DataGridViewRow tmpRow in this.uxRightsList.Rows)
            {
                tmpRow.Cells[1].Value = true;
                tmpRow.Cells[2].Value = false;
            }
        }

        /// <summary>
        /// Button click event handler that occurs when
        /// the Clear Button is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow tmpRow in this.uxRightsList.Rows)
            {
                tmpRow.Cells[1].Value = false;
                tmpRow.Cells[2].Value = false;
            }
        }

        /// <summary>
        /// Button click event handler that occurs when
        /// the Deny All Button is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void buttonDenyAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow tmpRow in this.uxRightsList.Rows)
            {
                tmpRow.Cells[1].Value = false;
                tmpRow.Cells[2].Value = true;
            }
        }

        #region Implementation Specific Methods
        /// <summary>
        /// The caller must set this before the form loads. After the user presses OK, the same
        /// object holds the edited values.
        /// </summary>
        public AssignRightsOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        /// <summary>
        /// Data grid view event handler that occurs when
        /// the cell content is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void uxRightsList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click reports row -1 and has no row to toggle.
            if (e.RowIndex == -1)
            {
                return;
            }

            // Column 0 is the text label of the right and has no check box.
            if (e.ColumnIndex == 0) //Right column clicked
                return;

            // The grid is read-only while removing rights or when the dialog is ReadOnly. Clicks
            // then change nothing.
            if (this.uxRightsList.ReadOnly)
            {
                return;
            }

            DataGridViewRow row = this.uxRightsList.Rows[e.RowIndex];
            int columnToClear = e.ColumnIndex;
            // The value is toggled here in code rather than through grid editing, because the
            // check box columns are created read-only. The new value is read back and drives the
            // rules below.
            bool value = (bool)row.Cells[columnToClear].Value;
            row.Cells[columnToClear].Value = !value;
            value = (bool)row.Cells[columnToClear].Value;
            // Checking Allow on some rows also allows the rows they depend on and clears those
            // rows' Deny. For example, checking Allow on row 8 allows row 1 and row 7. Unchecking
            // causes no cascade.
            if (columnToClear == 1) //Allow column clicked
            {
                if (value)
                {
                    // Rows 2, 3 and 6 to 10 depend on row 1.
                    if (e.RowIndex == 2 || e.RowIndex == 3 || e.RowIndex == 6 || e.RowIndex == 7 || e.RowIndex == 8 || e.RowIndex == 9 || e.RowIndex == 10)
                    {
                        this.uxRightsList.Rows[1].Cells[2].Value = false;
                        this.uxRightsList.Rows[1].Cells[1].Value = true;
                    }
                    // Rows 8 and 9 also depend on row 7, so allowing them allows both row 7 and
                    // row 1.
                    if (e.RowIndex == 8 || e.RowIndex == 9)
                    {
                        this.uxRightsList.Rows[7].Cells[2].Value = false;
                        this.uxRightsList.Rows[7].Cells[1].Value = true;
                    }
                    // Row 14 depends on row 13.
                    if (e.RowIndex == 14)
                    {
                        this.uxRightsList.Rows[13].Cells[2].Value = false;
                        this.uxRightsList.Rows[13].Cells[1].Value = true;
                    }
                }
                columnToClear = columnToClear + 1; //Column to clear is the deny column
            }
            else //Deny column clicked
            {
                // Checking Deny mirrors the Allow rules: denying a row also denies every row that
                // depends on it and clears their Allow. For example, denying row 1 denies rows 2,
                // 3 and 6 to 10.
                if (value)
                {
                    if (e.RowIndex == 1)
                    {
                        this.uxRightsList.Rows[2].Cells[1].Value = false;
                        this.uxRightsList.Rows[2].Cells[2].Value = true;
                        this.uxRightsList.Rows[3].Cells[1].Value = false;
                        this.uxRightsList.Rows[3].Cells[2].Value = true;
                        this.uxRightsList.Rows[6].Cells[1].Value = false;
                        this.uxRightsList.Rows[6].Cells[2].Value = true;
                        this.uxRightsList.Rows[7].Cells[1].Value = false;
                        this.uxRightsList.Rows[7].Cells[2].Value = true;
                        this.uxRightsList.Rows[8].Cells[1].Value = false;
                        this.uxRightsList.Rows[8].Cells[2].Value = true;
                        this.uxRightsList.Rows[9].Cells[1].Value = false;
                        this.uxRightsList.Rows[9].Cells[2].Value = true;
                        this.uxRightsList.Rows[10].Cells[1].Value = false;
                        this.uxRightsList.Rows[10].Cells[2].Value = true;
                    }
                    // Denying row 7 denies rows 8 and 9 but leaves row 1 as it is.
                    if (e.RowIndex == 7)
                    {
                        this.uxRightsList.Rows[8].Cells[1].Value = false;
                        this.uxRightsList.Rows[8].Cells[2].Value = true;
                        this.uxRightsList.Rows[9].Cells[1].Value = false;
                        this.uxRightsList.Rows[9].Cells[2].Value = true;
                    }
                    if (e.RowIndex == 13)
                    {
                        this.uxRightsList.Rows[14].Cells[1].Value = false;
                        this.uxRightsList.Rows[14].Cells[2].Value = true;
                    }
                }
                columnToClear = columnToClear - 1; //Column to clear is the allow column
            }
            // In the clicked row, Allow and Deny exclude each other. Checking one clears the
            // other, and unchecking one leaves the other alone.
            if (value && (bool)row.Cells[columnToClear].Value)
            {
                row.Cells[columnToClear].Value = false;
            }
        }

        /// <summary>
        /// Button click event handler that occurs when
        /// the OK button is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Runs before the modal dialog returns, because uxOK carries DialogResult.OK.
            options.Trustee = this.uxUser.Value;

            // The list is rebuilt from the grid, so every right in the map is saved, including
            // rights with neither box checked. Rights in the old list that have no grid row are
            // dropped.
            options.AccessRights.Clear();
            foreach (DataGridViewRow row in this.uxRightsList.Rows)
            {
                LFAccessRight ar = (LFAccessRight)row.Tag;
                AccessRightInformation NewAccessRightInfo = new AccessRightInformation(ar, (bool)row.Cells[1].Value, (bool)row.Cells[2].Value);
                options.AccessRights.Add(NewAccessRightInfo);
            }

            // With no scope selected, the previous AceScope value is kept.
            if (this.uxScope.SelectedIndex != -1)
            {
                Display<LFEntryAceScope> tempScope = (Display<LFEntryAceScope>)this.uxScope.SelectedItem;
                options.AceScope = (int)tempScope.Value;
            }

            // True means assign rights and false means remove rights, because the two radio
            // buttons exclude each other.
            options.AddRights = this.uxAssignRights.Checked;
            options.InheritRights = this.uxInherit.Checked;
        }

        /// <summary>
        /// Radio button check changed event handler that occurs when
        /// the assign rights radio button is toggled.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Class containing event data.</param>
        private void rbAddRights_CheckedChanged(object sender, EventArgs e)
        {
            // Wired only to uxAssignRights. The two radio buttons share a container, so selecting
            // Remove unchecks Assign, and this handler still runs.
            SetAssignRightsEnabled(this.uxAssignRights.Checked);
            if (this.uxAssignRights.Checked)
            {
                // Focus and repaint let RowPostPaint draw the focus rectangle on the current cell
                // once the grid becomes editable.
                this.uxRightsList.Focus();

                if (this.uxRightsList.CurrentCell != null)
                {
                    this.uxRightsList.InvalidateCell(this.uxRightsList.CurrentCell);
                }
            }
        }

        /// <summary>
        /// The grid, its check box columns, the bulk buttons, the inherit flag and the scope list
        /// are all enabled only when assigning and the dialog is not ReadOnly.
        /// </summary>
        private void SetAssignRightsEnabled(bool assigning)
        {
            bool enableRightsMatrix = assigning && !this.ReadOnly;

            // Set data grid view readonly property check the assign Rights flag for readonly.
            this.uxRightsList.ReadOnly = !enableRightsMatrix;
            // The label column stays read-only in every state.
            this.uxColumnRights.ReadOnly = true;
            this.uxColumnAllow.ReadOnly = !enableRightsMatrix;
            this.uxColumnDeny.ReadOnly = !enableRightsMatrix;
            // Matching the selection color to the back color hides the normal cell highlight. The
            // focus rectangle from RowPostPaint shows the current cell instead.
            this.uxRightsList.DefaultCellStyle.BackColor = enableRightsMatrix ? SystemColors.Window : SystemColors.ControlLight;
            this.uxRightsList.DefaultCellStyle.SelectionBackColor = enableRightsMatrix ? SystemColors.Window : SystemColors.ControlLight;

            this.uxAllowAll.Enabled = enableRightsMatrix;
            this.uxClearAll.Enabled = enableRightsMatrix;
            this.uxDenyAll.Enabled = enableRightsMatrix;
            this.uxInherit.Enabled = enableRightsMatrix;
            this.uxScope.Enabled = enableRightsMatrix;
        }

        #endregion

        /// <summary>
        /// Handles F1. The help button instead calls ShowHelp with fromButton set to true.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // tell the OS that we've already handled the help request
            hevent.Handled = true;

            this.ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void uxHelpButton_Click(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        /// <summary>
        /// Opens the fixed "Rights Options" topic and reports whether the request came from the
        /// button or from F1.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.F1, null);
        }
        #region MF focus rectangle workaround
        private void uxRightsList_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Draws the focus rectangle only for the current row, while the grid has focus and can
            // be edited.
            if (uxRightsList.CurrentRow != null && e.RowIndex == uxRightsList.CurrentRow.Index && e.RowIndex >= 0 && uxRightsList.Focused && !this.uxRightsList.ReadOnly)
            {
                Rectangle rect = uxRightsList.GetCellDisplayRectangle(uxRightsList.CurrentCell.ColumnIndex, e.RowIndex, false);
                // One pixel is taken off the height so the rectangle stays inside the row and does
                // not cover the next row's top edge.
                rect.Height -= 1;

                // The label cell is read-only and gets a dark gray outline. The check box cells
                // get a black one.
                if (uxRightsList.CurrentCell.ReadOnly)
                {
                    DrawingUtil.DrawFocusRectangle(e.Graphics, rect, System.Drawing.Color.DarkGray, false);
                }
                else
                {
                    DrawingUtil.DrawFocusRectangle(e.Graphics, rect, System.Drawing.Color.Black, false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Event handler for requesting connection profile.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments that receive the connection profile.</param>
        private void NeedConnectionProfile(object sender, RequestEventArgs<ConnectionProfile> e)
        {
            try
            {
                // Uses the profile captured at construction. If that is null, it asks the proxy
                // again, in case the proxy has a profile now.
                ConnectionProfile connectionProfile = this.connectionProfile;
                if (connectionProfile == null)
                {
                    AssignRightsActivityProxy activityObject = this.context.Instance as AssignRightsActivityProxy;
                    connectionProfile = activityObject.ConnectionProfile;
                }
                e.Value = connectionProfile;
                e.Handled = true;
            }
            catch (Exception)
            {
                // If the lookup throws, for example when the parameterless constructor left no
                // context, the request is marked unhandled and Value is not set.
                e.Handled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Help registration is removed whether or not disposing is true. Only the designer
            // components depend on disposing.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Designer layout. The grid and its check box columns start read-only and Assign starts
        /// checked. SetAssignRightsEnabled changes both at load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RightsActivityDialog));
            DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rightsColumnCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle textBoxColumnCellStyle = new DataGridViewCellStyle();
            this.uxUserLabel = new Label();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelp = new Button();
            this.uxRightsContainer = new RtlGroupBox();
            this.uxRemoveRights = new RadioButton();
            this.uxScopeLabel = new Label();
            this.uxInherit = new CheckBox();
            this.uxRightsList = new DataGridView();
            this.uxColumnRights = new DataGridViewTextBoxColumn();
            this.uxColumnAllow = new DataGridViewLfCheckBoxColumn();
            this.uxColumnDeny = new DataGridViewLfCheckBoxColumn();
            this.uxAllowAll = new Button();
            this.uxAssignRights = new RadioButton();
            this.uxScope = new LfWhiteComboBox();
            this.uxClearAll = new Button();
            this.uxDenyAll = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.uxUser = new TrusteeTokenTextboxWithBrowserControl();
            this.uxRightsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRightsList)).BeginInit();
            this.SuspendLayout();
            //
            // uxUserLabel
            //
            resources.ApplyResources(this.uxUserLabel, "uxUserLabel");
            this.uxUserLabel.Name = "uxUserLabel";
            //
            // uxOK
            //
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.AutoEllipsis = true;
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += new EventHandler(this.btnOK_Click);
            //
            // uxCancel
            //
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.AutoEllipsis = true;
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            //
            // uxHelp
            //
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.AutoEllipsis = true;
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.uxHelpButton_Click);
            //
            // uxRightsContainer
            //
            resources.ApplyResources(this.uxRightsContainer, "uxRightsContainer");
            this.uxRightsContainer.Controls.Add(this.uxRemoveRights);
            this.uxRightsContainer.Controls.Add(this.uxScopeLabel);
            this.uxRightsContainer.Controls.Add(this.uxInherit);
            this.uxRightsContainer.Controls.Add(this.uxRightsList);
            this.uxRightsContainer.Controls.Add(this.uxAllowAll);
            this.uxRightsContainer.Controls.Add(this.uxAssignRights);
            this.uxRightsContainer.Controls.Add(this.uxScope);
            this.uxRightsContainer.Controls.Add(this.uxClearAll);
            this.uxRightsContainer.Controls.Add(this.uxDenyAll);
            this.uxRightsContainer.Name = "uxRightsContainer";
            this.uxRightsContainer.RightToLeftLayout = false;
            this.uxRightsContainer.TabStop = false;
            //
            // uxRemoveRights
            //
            resources.ApplyResources(this.uxRemoveRights, "uxRemoveRights");
            this.uxRemoveRights.Name = "uxRemoveRights";
            this.uxRemoveRights.UseVisualStyleBackColor = true;
            //
            // uxScopeLabel
            //
            resources.ApplyResources(this.uxScopeLabel, "uxScopeLabel");
            this.uxScopeLabel.Name = "uxScopeLabel";
            //
            // uxInherit
            //
            resources.ApplyResources(this.uxInherit, "uxInherit");
            this.uxInherit.AutoEllipsis = true;
            this.uxInherit.Name = "uxInherit";
            this.uxInherit.UseVisualStyleBackColor = true;
            //
            // uxRightsList
            //
            this.uxRightsList.AllowUserToAddRows = false;
            this.uxRightsList.AllowUserToDeleteRows = false;
            this.uxRightsList.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxRightsList, "uxRightsList");
            headerCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerCellStyle.BackColor = SystemColors.Control;
            headerCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            headerCellStyle.ForeColor = SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = SystemColors.HighlightText;
            headerCellStyle.WrapMode = DataGridViewTriState.True;
            this.uxRightsList.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.uxRightsList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxRightsList.Columns.AddRange(new DataGridViewColumn[] {
                this.uxColumnRights,
                this.uxColumnAllow,
                this.uxColumnDeny});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Window;
            defaultCellStyle.SelectionForeColor = SystemColors.WindowText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.uxRightsList.DefaultCellStyle = defaultCellStyle;
            this.uxRightsList.Name = "uxRightsList";
            this.uxRightsList.ReadOnly = true;
            this.uxRightsList.RowHeadersVisible = false;
            this.uxRightsList.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.uxRightsList.StandardTab = true;
            this.uxRightsList.CellContentClick += new DataGridViewCellEventHandler(this.uxRightsList_CellContentClick);
            this.uxRightsList.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.uxRightsList_RowPostPaint);
            //
            // uxColumnRights
            //
            this.uxColumnRights.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            rightsColumnCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.uxColumnRights.DefaultCellStyle = rightsColumnCellStyle;
            this.uxColumnRights.FillWeight = 152.2843F;
            resources.ApplyResources(this.uxColumnRights, "uxColumnRights");
            this.uxColumnRights.Name = "uxColumnRights";
            this.uxColumnRights.ReadOnly = true;
            this.uxColumnRights.Resizable = DataGridViewTriState.False;
            //
            // uxColumnAllow
            //
            this.uxColumnAllow.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.uxColumnAllow.FillWeight = 73.85786F;
            resources.ApplyResources(this.uxColumnAllow, "uxColumnAllow");
            this.uxColumnAllow.Name = "uxColumnAllow";
            this.uxColumnAllow.ReadOnly = true;
            this.uxColumnAllow.Resizable = DataGridViewTriState.False;
            this.uxColumnAllow.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // uxColumnDeny
            //
            this.uxColumnDeny.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.uxColumnDeny.FillWeight = 73.85786F;
            resources.ApplyResources(this.uxColumnDeny, "uxColumnDeny");
            this.uxColumnDeny.Name = "uxColumnDeny";
            this.uxColumnDeny.ReadOnly = true;
            this.uxColumnDeny.Resizable = DataGridViewTriState.False;
            this.uxColumnDeny.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // uxAllowAll
            //
            resources.ApplyResources(this.uxAllowAll, "uxAllowAll");
            this.uxAllowAll.AutoEllipsis = true;
            this.uxAllowAll.Name = "uxAllowAll";
            this.uxAllowAll.UseVisualStyleBackColor = true;
            this.uxAllowAll.Click += new EventHandler(this.buttonAllowAll_Click);
            //
            // uxAssignRights
            //
            resources.ApplyResources(this.uxAssignRights, "uxAssignRights");
            this.uxAssignRights.Checked = true;
            this.uxAssignRights.Name = "uxAssignRights";
            this.uxAssignRights.TabStop = true;
            this.uxAssignRights.UseVisualStyleBackColor = true;
            this.uxAssignRights.CheckedChanged += new EventHandler(this.rbAddRights_CheckedChanged);
            //
            // uxScope
            //
            resources.ApplyResources(this.uxScope, "uxScope");
            this.uxScope.DrawMode = DrawMode.OwnerDrawFixed;
            this.uxScope.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxScope.FormattingEnabled = true;
            this.uxScope.Name = "uxScope";
            //
            // uxClearAll
            //
            resources.ApplyResources(this.uxClearAll, "uxClearAll");
            this.uxClearAll.AutoEllipsis = true;
            this.uxClearAll.Name = "uxClearAll";
            this.uxClearAll.UseVisualStyleBackColor = true;
            this.uxClearAll.Click += new EventHandler(this.buttonClearAll_Click);
            //
            // uxDenyAll
            //
            resources.ApplyResources(this.uxDenyAll, "uxDenyAll");
            this.uxDenyAll.AutoEllipsis = true;
            this.uxDenyAll.Name = "uxDenyAll";
            this.uxDenyAll.UseVisualStyleBackColor = true;
            this.uxDenyAll.Click += new EventHandler(this.buttonDenyAll_Click);
            //
            // dataGridViewTextBoxColumn1
            //
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            textBoxColumnCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = textBoxColumnCellStyle;
            this.dataGridViewTextBoxColumn1.FillWeight = 152.2843F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            //
            // uxUser
            //
            resources.ApplyResources(this.uxUser, "uxUser");
            this.uxUser.Name = "uxUser";
            this.uxUser.ReadOnly = false;
            this.uxUser.RightToLeftLayout = false;
            this.uxUser.ShowGroups = true;
            this.uxUser.ShowTokenDialogItem = true;
            this.uxUser.TrusteeDialogInstructions = null;
            this.uxUser.TrusteeDialogSearchInstructions = null;
            this.uxUser.TrusteeDialogShowTypeColumn = true;
            this.uxUser.TrusteeDialogTitle = null;
            this.uxUser.Value = "";
            //
            // RightsActivityDialog
            //
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxUser);
            this.Controls.Add(this.uxRightsContainer);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxUserLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RightsActivityDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxRightsContainer.ResumeLayout(false);
            this.uxRightsContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRightsList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
