namespace Obnevio.Workflow.Activities.Forms.UI
{
    partial class SelectFormFieldsDialog
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent( )
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFormFieldsDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxSelectAll = new System.Windows.Forms.CheckBox();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxFilters = new Obnevio.UI.RtlGroupBox();
            this.uxFormFilter = new Obnevio.Workflow.Activities.Forms.UI.SelectFormFieldsDialog.FilterDropDown();
            this.uxIncludeDeletedVariables = new System.Windows.Forms.CheckBox();
            this.uxNameFilter = new Obnevio.UI.SearchTextBox();
            this.uxOptionsContainer = new Obnevio.UI.FlowPanel();
            this.uxOnlyShowIncludedFilter = new System.Windows.Forms.CheckBox();
            this.uxFields = new Obnevio.Workflow.Activities.Forms.UI.SelectFormFieldsDialog.DataGridViewExEx();
            this.uxCollectionsNote = new System.Windows.Forms.Label();
            this.uxColumnInclude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnForm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnAttribute = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxFilters.SuspendLayout();
            this.uxOptionsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.SuspendLayout();
            // 
            // uxSelectAll
            // 
            resources.ApplyResources(this.uxSelectAll, "uxSelectAll");
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.UseVisualStyleBackColor = true;
            this.uxSelectAll.CheckedChanged += new System.EventHandler(this.uxSelectAll_CheckedChanged);
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxFilters
            // 
            resources.ApplyResources(this.uxFilters, "uxFilters");
            this.uxFilters.Controls.Add(this.uxFormFilter);
            this.uxFilters.Controls.Add(this.uxNameFilter);
            this.uxFilters.Controls.Add(this.uxOptionsContainer);
            this.uxFilters.Name = "uxFilters";
            this.uxFilters.RightToLeftLayout = false;
            this.uxFilters.TabStop = false;
            // 
            // uxFormFilter
            // 
            resources.ApplyResources(this.uxFormFilter, "uxFormFilter");
            this.uxFormFilter.ChangeWasFromKeyPress = false;
            this.uxFormFilter.ChangeWasFromMouseWheel = false;
            this.uxFormFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFormFilter.DropDownWidth = 422;
            this.uxFormFilter.FormattingEnabled = true;
            this.uxFormFilter.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxFormFilter.IsDataLoaded = false;
            this.uxFormFilter.Name = "uxFormFilter";
            this.uxFormFilter.UseDisplayNameAttributeToDisplay = false;
            this.uxFormFilter.UserDelayLoadData = null;
            this.uxFormFilter.ValueChangedTimerTick = 1000;
            this.uxFormFilter.SelectedIndexChanged += new System.EventHandler(this.uxFormFilter_SelectedIndexChanged);
            // 
            // uxIncludeDeletedVariables
            // 
            resources.ApplyResources(this.uxIncludeDeletedVariables, "uxIncludeDeletedVariables");
            this.uxIncludeDeletedVariables.Name = "uxIncludeDeletedVariables";
            this.uxIncludeDeletedVariables.UseVisualStyleBackColor = true;
            this.uxIncludeDeletedVariables.CheckedChanged += new System.EventHandler(this.uxIncludeDeletedVariables_CheckedChanged);
            // 
            // uxNameFilter
            // 
            resources.ApplyResources(this.uxNameFilter, "uxNameFilter");
            this.uxNameFilter.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.uxNameFilter.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.uxNameFilter.BackColor = System.Drawing.SystemColors.Window;
            this.uxNameFilter.InstructionsColor = System.Drawing.SystemColors.GrayText;
            this.uxNameFilter.Name = "uxNameFilter";
            this.uxNameFilter.OnlySearchWhenCompleted = false;
            this.uxNameFilter.RightToLeftLayout = false;
            this.uxNameFilter.SearchTextChanged += new System.EventHandler(this.NameFilter_SearchTextChanged);
            // 
            // uxOptionsContainer
            // 
            resources.ApplyResources(this.uxOptionsContainer, "uxOptionsContainer");
            this.uxOptionsContainer.ArrangeByTabOrder = true;
            this.uxOptionsContainer.Controls.Add(this.uxIncludeDeletedVariables);
            this.uxOptionsContainer.Controls.Add(this.uxOnlyShowIncludedFilter);
            this.uxOptionsContainer.Name = "uxOptionsContainer";
            this.uxOptionsContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.AllControlsDocked;
            // 
            // uxOnlyShowIncludedFilter
            // 
            resources.ApplyResources(this.uxOnlyShowIncludedFilter, "uxOnlyShowIncludedFilter");
            this.uxOnlyShowIncludedFilter.AutoEllipsis = true;
            this.uxOnlyShowIncludedFilter.Name = "uxOnlyShowIncludedFilter";
            this.uxOnlyShowIncludedFilter.UseVisualStyleBackColor = true;
            this.uxOnlyShowIncludedFilter.CheckedChanged += new System.EventHandler(this.uxOnlyShowIncludedFilter_CheckedChanged);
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
            this.uxColumnForm,
            this.uxColumnAttribute});
            this.uxFields.CustomSecondarySortColumn = null;
            this.uxFields.CustomSecondarySortDescending = true;
            this.uxFields.CustomSortColumn = null;
            this.uxFields.CustomSortDescending = true;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFields.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxFields.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxFields.Name = "uxFields";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.uxFields.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowTemplate.Height = 17;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxFields.StandardTab = true;
            this.uxFields.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.uxFields_CellMouseDoubleClick);
            this.uxFields.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxFields_CellValueChanged);
            this.uxFields.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.Fields_ColumnWidthChanged);
            this.uxFields.SelectionChanged += new System.EventHandler(this.uxFields_SelectionChanged);
            this.uxFields.Resize += new System.EventHandler(this.Fields_Resize);
            // 
            // uxCollectionsNote
            // 
            this.uxCollectionsNote.AutoEllipsis = true;
            resources.ApplyResources(this.uxCollectionsNote, "uxCollectionsNote");
            this.uxCollectionsNote.Name = "uxCollectionsNote";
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
            // uxColumnForm
            // 
            this.uxColumnForm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnForm, "uxColumnForm");
            this.uxColumnForm.Name = "uxColumnForm";
            this.uxColumnForm.ReadOnly = true;
            this.uxColumnForm.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxColumnAttribute
            // 
            this.uxColumnAttribute.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnAttribute, "uxColumnAttribute");
            this.uxColumnAttribute.Name = "uxColumnAttribute";
            this.uxColumnAttribute.ReadOnly = true;
            this.uxColumnAttribute.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // SelectFormFieldsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxCollectionsNote);
            this.Controls.Add(this.uxFields);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxSelectAll);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxFilters);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Retrieve Obnevio Forms Content (Fields)";
            this.Name = "SelectFormFieldsDialog";
            this.uxFilters.ResumeLayout(false);
            this.uxOptionsContainer.ResumeLayout(false);
            this.uxOptionsContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DataGridViewExEx uxFields;
        private System.Windows.Forms.CheckBox uxSelectAll;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.RtlGroupBox uxFilters;
        private Obnevio.UI.SearchTextBox uxNameFilter;
        private System.Windows.Forms.CheckBox uxIncludeDeletedVariables;
        private FilterDropDown uxFormFilter;
        private System.Windows.Forms.CheckBox uxOnlyShowIncludedFilter;
        private Obnevio.UI.FlowPanel uxOptionsContainer;
        private System.Windows.Forms.Label uxCollectionsNote;
        private System.Windows.Forms.DataGridViewCheckBoxColumn uxColumnInclude;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnType;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnForm;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnAttribute;
    }
}
