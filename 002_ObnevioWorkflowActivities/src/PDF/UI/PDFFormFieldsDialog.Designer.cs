namespace Obnevio.Workflow.Activities.PDF.UI
{
    public partial class PDFFormFieldsDialog
    {
        /// <summary>    Required designer variable. </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>    Required method for Designer support. </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFormFieldsDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uxImage = new PDFFormImageControl();
            this.uxEditModeTab = new System.Windows.Forms.TabControl();
            this.uxSimpleTab = new Obnevio.UI.RtlTabPage();
            this.uxSimpleGridHolder = new System.Windows.Forms.SplitContainer();
            this.uxCurrentDataPanel = new Obnevio.UI.RtlPanel();
            this.uxAddFieldsLabel = new System.Windows.Forms.Label();
            this.uxAddableDataPanel = new Obnevio.UI.RtlPanel();
            this.uxFieldsActionLabel = new System.Windows.Forms.Label();
            this.uxAutomaticTab = new Obnevio.UI.RtlTabPage();
            this.uxGroupActionsLabel = new System.Windows.Forms.Label();
            this.uxGroupGridHolder = new System.Windows.Forms.SplitContainer();
            this.uxConfigureGroups = new FixHomeDataGridView();
            this.uxGroupName = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxGroupPattern = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithRegularExpressionsColumn();
            this.uxGroupValue = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn();
            this.uxGroupGlobal = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxGroupRemove = new System.Windows.Forms.DataGridViewLinkColumn();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.uxFieldsInGroup = new FixHomeDataGridView();
            this.uxIncludedFieldsInGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxFieldsNotInGroup = new FixHomeDataGridView();
            this.uxFieldsNotIncluded = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxLoadingPanel = new System.Windows.Forms.Panel();
            this.uxLoadProgress = new System.Windows.Forms.ProgressBar();
            this.uxLoadingLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            this.uxEditModeTab.SuspendLayout();
            this.uxSimpleTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxSimpleGridHolder)).BeginInit();
            this.uxSimpleGridHolder.Panel1.SuspendLayout();
            this.uxSimpleGridHolder.Panel2.SuspendLayout();
            this.uxSimpleGridHolder.SuspendLayout();
            this.uxCurrentDataPanel.SuspendLayout();
            this.uxAutomaticTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxGroupGridHolder)).BeginInit();
            this.uxGroupGridHolder.Panel1.SuspendLayout();
            this.uxGroupGridHolder.Panel2.SuspendLayout();
            this.uxGroupGridHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxConfigureGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsInGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsNotInGroup)).BeginInit();
            this.uxLoadingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add(this.uxImage);
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.Controls.Add(this.uxEditModeTab);
            // 
            // uxImage
            // 
            this.uxImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.uxImage, "uxImage");
            this.uxImage.Name = "uxImage";
            this.uxImage.RightToLeftLayout = false;
            // 
            // uxEditModeTab
            // 
            resources.ApplyResources(this.uxEditModeTab, "uxEditModeTab");
            this.uxEditModeTab.Controls.Add(this.uxSimpleTab);
            this.uxEditModeTab.Controls.Add(this.uxAutomaticTab);
            this.uxEditModeTab.Name = "uxEditModeTab";
            this.uxEditModeTab.SelectedIndex = 0;
            this.uxEditModeTab.SelectedIndexChanged += new System.EventHandler(this.uxEditModeTab_SelectedIndexChanged);
            // 
            // uxSimpleTab
            // 
            this.uxSimpleTab.Controls.Add(this.uxSimpleGridHolder);
            this.uxSimpleTab.Controls.Add(this.uxFieldsActionLabel);
            resources.ApplyResources(this.uxSimpleTab, "uxSimpleTab");
            this.uxSimpleTab.Name = "uxSimpleTab";
            this.uxSimpleTab.RightToLeftLayout = false;
            this.uxSimpleTab.UseVisualStyleBackColor = true;
            // 
            // uxSimpleGridHolder
            // 
            resources.ApplyResources(this.uxSimpleGridHolder, "uxSimpleGridHolder");
            this.uxSimpleGridHolder.Name = "uxSimpleGridHolder";
            // 
            // uxSimpleGridHolder.Panel1
            // 
            this.uxSimpleGridHolder.Panel1.Controls.Add(this.uxCurrentDataPanel);
            // 
            // uxSimpleGridHolder.Panel2
            // 
            this.uxSimpleGridHolder.Panel2.Controls.Add(this.uxAddableDataPanel);
            // 
            // uxCurrentDataPanel
            // 
            this.uxCurrentDataPanel.Controls.Add(this.uxAddFieldsLabel);
            resources.ApplyResources(this.uxCurrentDataPanel, "uxCurrentDataPanel");
            this.uxCurrentDataPanel.Name = "uxCurrentDataPanel";
            this.uxCurrentDataPanel.RightToLeftLayout = false;
            // 
            // uxAddFieldsLabel
            // 
            resources.ApplyResources(this.uxAddFieldsLabel, "uxAddFieldsLabel");
            this.uxAddFieldsLabel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxAddFieldsLabel.ForeColor = System.Drawing.Color.White;
            this.uxAddFieldsLabel.Name = "uxAddFieldsLabel";
            // 
            // uxAddableDataPanel
            // 
            resources.ApplyResources(this.uxAddableDataPanel, "uxAddableDataPanel");
            this.uxAddableDataPanel.Name = "uxAddableDataPanel";
            this.uxAddableDataPanel.RightToLeftLayout = false;
            // 
            // uxFieldsActionLabel
            // 
            resources.ApplyResources(this.uxFieldsActionLabel, "uxFieldsActionLabel");
            this.uxFieldsActionLabel.AutoEllipsis = true;
            this.uxFieldsActionLabel.Name = "uxFieldsActionLabel";
            // 
            // uxAutomaticTab
            // 
            this.uxAutomaticTab.Controls.Add(this.uxGroupActionsLabel);
            this.uxAutomaticTab.Controls.Add(this.uxGroupGridHolder);
            resources.ApplyResources(this.uxAutomaticTab, "uxAutomaticTab");
            this.uxAutomaticTab.Name = "uxAutomaticTab";
            this.uxAutomaticTab.RightToLeftLayout = false;
            this.uxAutomaticTab.UseVisualStyleBackColor = true;
            // 
            // uxGroupActionsLabel
            // 
            resources.ApplyResources(this.uxGroupActionsLabel, "uxGroupActionsLabel");
            this.uxGroupActionsLabel.AutoEllipsis = true;
            this.uxGroupActionsLabel.Name = "uxGroupActionsLabel";
            // 
            // uxGroupGridHolder
            // 
            resources.ApplyResources(this.uxGroupGridHolder, "uxGroupGridHolder");
            this.uxGroupGridHolder.Name = "uxGroupGridHolder";
            // 
            // uxGroupGridHolder.Panel1
            // 
            this.uxGroupGridHolder.Panel1.Controls.Add(this.uxConfigureGroups);
            // 
            // uxGroupGridHolder.Panel2
            // 
            this.uxGroupGridHolder.Panel2.Controls.Add(this.splitContainer2);
            // 
            // uxConfigureGroups
            // 
            this.uxConfigureGroups.AllowUserToResizeRows = false;
            this.uxConfigureGroups.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.uxConfigureGroups.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxConfigureGroups.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxConfigureGroups, "uxConfigureGroups");
            this.uxConfigureGroups.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxConfigureGroups.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxGroupName,
            this.uxGroupPattern,
            this.uxGroupValue,
            this.uxGroupGlobal,
            this.uxGroupRemove});
            this.uxConfigureGroups.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxConfigureGroups.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxConfigureGroups.MultiSelect = false;
            this.uxConfigureGroups.Name = "uxConfigureGroups";
            this.uxConfigureGroups.RowHeadersVisible = false;
            this.uxConfigureGroups.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxConfigureGroups.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxConfigureGroups_CellContentClick);
            this.uxConfigureGroups.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uxConfigureGroups_CellFormatting);
            this.uxConfigureGroups.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.uxConfigureGroups_CellValidating);
            this.uxConfigureGroups.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxConfigureGroups_CellValueChanged);
            this.uxConfigureGroups.CurrentCellChanged += new System.EventHandler(this.uxConfigureGroups_CurrentCellChanged);
            this.uxConfigureGroups.CurrentCellDirtyStateChanged += new System.EventHandler(this.uxConfigureGroups_CurrentCellDirtyStateChanged);
            this.uxConfigureGroups.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxConfigureGroups_RowEnter);
            this.uxConfigureGroups.SelectionChanged += new System.EventHandler(this.uxConfigureGroups_SelectionChanged);
            this.uxConfigureGroups.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.uxConfigureGroups_UserDeletingRow);
            // 
            // uxGroupName
            // 
            this.uxGroupName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxGroupName.FillWeight = 54.34788F;
            resources.ApplyResources(this.uxGroupName, "uxGroupName");
            this.uxGroupName.MaxInputLength = 32767;
            this.uxGroupName.Name = "uxGroupName";
            this.uxGroupName.PasswordColumn = false;
            this.uxGroupName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxGroupName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxGroupPattern
            // 
            this.uxGroupPattern.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.uxGroupPattern.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxGroupPattern.FillWeight = 122.8262F;
            resources.ApplyResources(this.uxGroupPattern, "uxGroupPattern");
            this.uxGroupPattern.Name = "uxGroupPattern";
            // 
            // uxGroupValue
            // 
            this.uxGroupValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxGroupValue.FillWeight = 122.8262F;
            resources.ApplyResources(this.uxGroupValue, "uxGroupValue");
            this.uxGroupValue.Name = "uxGroupValue";
            this.uxGroupValue.Proxy = null;
            this.uxGroupValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxGroupValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxGroupGlobal
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.uxGroupGlobal.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.uxGroupGlobal, "uxGroupGlobal");
            this.uxGroupGlobal.MaxInputLength = 32767;
            this.uxGroupGlobal.Name = "uxGroupGlobal";
            this.uxGroupGlobal.PasswordColumn = false;
            this.uxGroupGlobal.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxGroupGlobal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxGroupRemove
            // 
            this.uxGroupRemove.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxGroupRemove.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            resources.ApplyResources(this.uxGroupRemove, "uxGroupRemove");
            this.uxGroupRemove.Name = "uxGroupRemove";
            this.uxGroupRemove.ReadOnly = true;
            this.uxGroupRemove.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxGroupRemove.Text = "Remove";
            this.uxGroupRemove.TrackVisitedState = false;
            this.uxGroupRemove.UseColumnTextForLinkValue = true;
            this.uxGroupRemove.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.uxFieldsInGroup);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.uxFieldsNotInGroup);
            // 
            // uxFieldsInGroup
            // 
            this.uxFieldsInGroup.AllowUserToAddRows = false;
            this.uxFieldsInGroup.AllowUserToDeleteRows = false;
            this.uxFieldsInGroup.AllowUserToResizeColumns = false;
            this.uxFieldsInGroup.AllowUserToResizeRows = false;
            this.uxFieldsInGroup.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.uxFieldsInGroup.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            resources.ApplyResources(this.uxFieldsInGroup, "uxFieldsInGroup");
            this.uxFieldsInGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFieldsInGroup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxIncludedFieldsInGroup});
            this.uxFieldsInGroup.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.uxFieldsInGroup.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxFieldsInGroup.Name = "uxFieldsInGroup";
            this.uxFieldsInGroup.ReadOnly = true;
            this.uxFieldsInGroup.RowHeadersVisible = false;
            this.uxFieldsInGroup.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxFieldsInGroup.SelectionChanged += new System.EventHandler(this.GroupResultsControl_SelectedFieldsChanged);
            // 
            // uxIncludedFieldsInGroup
            // 
            this.uxIncludedFieldsInGroup.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxIncludedFieldsInGroup, "uxIncludedFieldsInGroup");
            this.uxIncludedFieldsInGroup.Name = "uxIncludedFieldsInGroup";
            this.uxIncludedFieldsInGroup.ReadOnly = true;
            this.uxIncludedFieldsInGroup.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxFieldsNotInGroup
            // 
            this.uxFieldsNotInGroup.AllowUserToAddRows = false;
            this.uxFieldsNotInGroup.AllowUserToDeleteRows = false;
            this.uxFieldsNotInGroup.AllowUserToResizeColumns = false;
            this.uxFieldsNotInGroup.AllowUserToResizeRows = false;
            this.uxFieldsNotInGroup.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.uxFieldsNotInGroup.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            resources.ApplyResources(this.uxFieldsNotInGroup, "uxFieldsNotInGroup");
            this.uxFieldsNotInGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFieldsNotInGroup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxFieldsNotIncluded});
            this.uxFieldsNotInGroup.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.uxFieldsNotInGroup.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxFieldsNotInGroup.Name = "uxFieldsNotInGroup";
            this.uxFieldsNotInGroup.ReadOnly = true;
            this.uxFieldsNotInGroup.RowHeadersVisible = false;
            this.uxFieldsNotInGroup.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxFieldsNotInGroup.SelectionChanged += new System.EventHandler(this.GroupResultsControl_SelectedFieldsChanged);
            // 
            // uxFieldsNotIncluded
            // 
            this.uxFieldsNotIncluded.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxFieldsNotIncluded, "uxFieldsNotIncluded");
            this.uxFieldsNotIncluded.Name = "uxFieldsNotIncluded";
            this.uxFieldsNotIncluded.ReadOnly = true;
            this.uxFieldsNotIncluded.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxLoadingPanel
            // 
            resources.ApplyResources(this.uxLoadingPanel, "uxLoadingPanel");
            this.uxLoadingPanel.Controls.Add(this.uxLoadProgress);
            this.uxLoadingPanel.Controls.Add(this.uxLoadingLabel);
            this.uxLoadingPanel.Name = "uxLoadingPanel";
            // 
            // uxLoadProgress
            // 
            resources.ApplyResources(this.uxLoadProgress, "uxLoadProgress");
            this.uxLoadProgress.Name = "uxLoadProgress";
            this.uxLoadProgress.Step = 1;
            // 
            // uxLoadingLabel
            // 
            resources.ApplyResources(this.uxLoadingLabel, "uxLoadingLabel");
            this.uxLoadingLabel.Name = "uxLoadingLabel";
            // 
            // PDFFormFieldsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxSplitContainer);
            this.Controls.Add(this.uxLoadingPanel);
            this.HelpButton = this.uxHelp;
            this.KeyPreview = true;
            this.MaximizeBox = true;
            this.Name = "PDFFormFieldsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            this.uxEditModeTab.ResumeLayout(false);
            this.uxSimpleTab.ResumeLayout(false);
            this.uxSimpleGridHolder.Panel1.ResumeLayout(false);
            this.uxSimpleGridHolder.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxSimpleGridHolder)).EndInit();
            this.uxSimpleGridHolder.ResumeLayout(false);
            this.uxCurrentDataPanel.ResumeLayout(false);
            this.uxAutomaticTab.ResumeLayout(false);
            this.uxGroupGridHolder.Panel1.ResumeLayout(false);
            this.uxGroupGridHolder.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxGroupGridHolder)).EndInit();
            this.uxGroupGridHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxConfigureGroups)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsInGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsNotInGroup)).EndInit();
            this.uxLoadingPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private PDFFormImageControl uxImage;
        private System.Windows.Forms.SplitContainer uxSplitContainer;
        private System.Windows.Forms.TabControl uxEditModeTab;
        private Obnevio.UI.RtlTabPage uxSimpleTab;
        private System.Windows.Forms.SplitContainer uxSimpleGridHolder;
        private Obnevio.UI.RtlPanel uxCurrentDataPanel;
        private Obnevio.UI.RtlPanel uxAddableDataPanel;
        private System.Windows.Forms.Label uxFieldsActionLabel;
        private Obnevio.UI.RtlTabPage uxAutomaticTab;
        private System.Windows.Forms.SplitContainer uxGroupGridHolder;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private FixHomeDataGridView uxConfigureGroups;
        private FixHomeDataGridView uxFieldsInGroup;
        private FixHomeDataGridView uxFieldsNotInGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxFieldsNotIncluded;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxIncludedFieldsInGroup;
        private System.Windows.Forms.Label uxAddFieldsLabel;
        private System.Windows.Forms.Panel uxLoadingPanel;
        private System.Windows.Forms.Label uxLoadingLabel;
        private System.Windows.Forms.ProgressBar uxLoadProgress;
        private System.Windows.Forms.Label uxGroupActionsLabel;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxGroupName;
        private Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithRegularExpressionsColumn uxGroupPattern;
        private Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn uxGroupValue;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxGroupGlobal;
        private System.Windows.Forms.DataGridViewLinkColumn uxGroupRemove;
    }
}
