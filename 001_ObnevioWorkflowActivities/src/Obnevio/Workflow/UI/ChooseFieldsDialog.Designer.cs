namespace Obnevio.Workflow.UI
{
    partial class ChooseFieldsDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseFieldsDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxTemplateFilter = new Obnevio.UI.ComboBoxEx();
            this.uxFields = new ChooseFieldsDialog.DataGridViewExEx();
            this.uxColumnInclude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnIndex = new System.Windows.Forms.DataGridViewLinkColumn();
            this.uxTemplateFilterLabel = new System.Windows.Forms.Label();
            this.uxNameFilter = new Obnevio.UI.SearchTextBox();
            this.uxFilters = new Obnevio.UI.RtlGroupBox();
            this.uxOnlyShowIncludedFilter = new System.Windows.Forms.CheckBox();
            this.uxSearchFieldsFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxNameFilterLabel = new System.Windows.Forms.Label();
            this.uxSelectAll = new System.Windows.Forms.CheckBox();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxIndexSelector = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.uxFilters.SuspendLayout();
            this.uxSearchFieldsFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTemplateFilter
            // 
            this.uxTemplateFilter.AlwaysApplyKeyNavigationSelection = true;
            resources.ApplyResources(this.uxTemplateFilter, "uxTemplateFilter");
            this.uxTemplateFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTemplateFilter.DropDownWidth = 211;
            this.uxTemplateFilter.FormattingEnabled = true;
            this.uxTemplateFilter.InstructionTextColor = System.Drawing.Color.DarkGray;
            this.uxTemplateFilter.IsDataLoaded = false;
            this.uxTemplateFilter.Name = "uxTemplateFilter";
            this.uxTemplateFilter.Sorted = true;
            this.uxTemplateFilter.UseDisplayNameAttributeToDisplay = false;
            this.uxTemplateFilter.UserDelayLoadData = null;
            this.uxTemplateFilter.ValueChangedTimerTick = 1000;
            this.uxTemplateFilter.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.UxTemplateFilterSelectedIndexChanged);
            // 
            // uxFields
            // 
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uxFields.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFields.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColumnInclude,
            this.uxColumnName,
            this.uxColumnType,
            this.uxColumnIndex});
            this.uxFields.CustomSecondarySortColumn = null;
            this.uxFields.CustomSecondarySortDescending = true;
            this.uxFields.CustomSortColumn = null;
            this.uxFields.CustomSortDescending = true;
            this.uxFields.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowTemplate.Height = 17;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxFields.StandardTab = true;
            this.uxFields.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.UxFieldsCellContentClick);
            this.uxFields.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.UxFieldsCellMouseDoubleClick);
            this.uxFields.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.UxFieldsCellValueChanged);
            this.uxFields.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.FieldsColumnWidthChanged);
            this.uxFields.SelectionChanged += new System.EventHandler(this.UxFieldsSelectionChanged);
            this.uxFields.Resize += new System.EventHandler(this.FieldsResize);
            // 
            // uxColumnInclude
            // 
            this.uxColumnInclude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            resources.ApplyResources(this.uxColumnInclude, "uxColumnInclude");
            this.uxColumnInclude.Name = "uxColumnInclude";
            this.uxColumnInclude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxColumnName
            // 
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxColumnType
            // 
            this.uxColumnType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnType, "uxColumnType");
            this.uxColumnType.Name = "uxColumnType";
            this.uxColumnType.ReadOnly = true;
            this.uxColumnType.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxColumnIndex
            // 
            this.uxColumnIndex.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxColumnIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            this.uxColumnIndex.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.uxColumnIndex, "uxColumnIndex");
            this.uxColumnIndex.Name = "uxColumnIndex";
            this.uxColumnIndex.ReadOnly = true;
            this.uxColumnIndex.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxColumnIndex.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.uxColumnIndex.TrackVisitedState = false;
            this.uxColumnIndex.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // uxTemplateFilterLabel
            // 
            resources.ApplyResources(this.uxTemplateFilterLabel, "uxTemplateFilterLabel");
            this.uxTemplateFilterLabel.Name = "uxTemplateFilterLabel";
            // 
            // uxNameFilter
            // 
            resources.ApplyResources(this.uxNameFilter, "uxNameFilter");
            this.uxNameFilter.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.uxNameFilter.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.uxNameFilter.BackColor = System.Drawing.SystemColors.Window;
            this.uxNameFilter.InstructionsColor = System.Drawing.SystemColors.GrayText;
            this.uxNameFilter.InstructionsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic);
            this.uxNameFilter.Name = "uxNameFilter";
            this.uxNameFilter.OnlySearchWhenCompleted = false;
            this.uxNameFilter.RightToLeftLayout = false;
            this.uxNameFilter.SearchTextChanged += new System.EventHandler(this.NameFilterSearchTextChanged);
            // 
            // uxFilters
            // 
            resources.ApplyResources(this.uxFilters, "uxFilters");
            this.uxFilters.Controls.Add(this.uxOnlyShowIncludedFilter);
            this.uxFilters.Controls.Add(this.uxSearchFieldsFlowPanel);
            this.uxFilters.Name = "uxFilters";
            this.uxFilters.RightToLeftLayout = false;
            this.uxFilters.TabStop = false;
            // 
            // uxOnlyShowIncludedFilter
            // 
            resources.ApplyResources(this.uxOnlyShowIncludedFilter, "uxOnlyShowIncludedFilter");
            this.uxOnlyShowIncludedFilter.Name = "uxOnlyShowIncludedFilter";
            this.uxOnlyShowIncludedFilter.UseVisualStyleBackColor = true;
            this.uxOnlyShowIncludedFilter.CheckedChanged += new System.EventHandler(this.UxOnlyShowIncludedFilterCheckedChanged);
            // 
            // uxSearchFieldsFlowPanel
            // 
            resources.ApplyResources(this.uxSearchFieldsFlowPanel, "uxSearchFieldsFlowPanel");
            this.uxSearchFieldsFlowPanel.Control1 = this.uxNameFilter;
            this.uxSearchFieldsFlowPanel.Control2 = this.uxTemplateFilter;
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxNameFilter);
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxTemplateFilter);
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxNameFilterLabel);
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxTemplateFilterLabel);
            this.uxSearchFieldsFlowPanel.Label1 = this.uxNameFilterLabel;
            this.uxSearchFieldsFlowPanel.Label2 = this.uxTemplateFilterLabel;
            this.uxSearchFieldsFlowPanel.MinimumControlWidth = 0;
            this.uxSearchFieldsFlowPanel.Name = "uxSearchFieldsFlowPanel";
            // 
            // uxNameFilterLabel
            // 
            resources.ApplyResources(this.uxNameFilterLabel, "uxNameFilterLabel");
            this.uxNameFilterLabel.Name = "uxNameFilterLabel";
            // 
            // uxSelectAll
            // 
            resources.ApplyResources(this.uxSelectAll, "uxSelectAll");
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.UseVisualStyleBackColor = true;
            this.uxSelectAll.CheckedChanged += new System.EventHandler(this.UxSelectAllCheckedChanged);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HelpClick);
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
            // uxIndexSelector
            // 
            this.uxIndexSelector.Name = "uxIndexSelector";
            this.uxIndexSelector.ShowImageMargin = false;
            resources.ApplyResources(this.uxIndexSelector, "uxIndexSelector");
            this.uxIndexSelector.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.UxIndexSelectorClosed);
            this.uxIndexSelector.Opening += new System.ComponentModel.CancelEventHandler(this.UxIndexSelectorOpening);
            this.uxIndexSelector.Opened += new System.EventHandler(this.UxIndexSelectorOpened);
            // 
            // ChooseFieldsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxSelectAll);
            this.Controls.Add(this.uxFields);
            this.Controls.Add(this.uxFilters);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseFieldsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.uxFilters.ResumeLayout(false);
            this.uxFilters.PerformLayout();
            this.uxSearchFieldsFlowPanel.ResumeLayout(false);
            this.uxSearchFieldsFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Obnevio.UI.ComboBoxEx uxTemplateFilter;
        private ChooseFieldsDialog.DataGridViewExEx uxFields;
        private System.Windows.Forms.Label uxTemplateFilterLabel;
        private Obnevio.UI.SearchTextBox uxNameFilter;
        private Obnevio.UI.RtlGroupBox uxFilters;
        private System.Windows.Forms.Label uxNameFilterLabel;
        private System.Windows.Forms.CheckBox uxSelectAll;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.CheckBox uxOnlyShowIncludedFilter;
        private System.Windows.Forms.DataGridViewCheckBoxColumn uxColumnInclude;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnType;
        private System.Windows.Forms.DataGridViewLinkColumn uxColumnIndex;
        private Obnevio.UI.FlowPanelWithLabels uxSearchFieldsFlowPanel;
        private Obnevio.UI.ThemedContextMenuStrip uxIndexSelector;
    }
}
