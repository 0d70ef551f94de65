namespace Obnevio.Workflow.Activities.Data {
    partial class InsertDataEditControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (this.uxRefresh.Image != null) {
                this.uxRefresh.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertDataEditControl));
            this.uxTables = new Obnevio.UI.ComboBoxEx();
            this.uxInsertData = new Obnevio.UI.DataGridViewEx();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxSetValues = new System.Windows.Forms.Button();
            this.uxRefresh = new Obnevio.UI.FlatButton();
            this.uxCreateIdentityToken = new Obnevio.UI.LfCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxInsertData)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTables
            // 
            resources.ApplyResources(this.uxTables, "uxTables");
            this.uxTables.DropDownMaxExtraWidth = 39;
            this.uxTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTables.DropDownWidth = 211;
            this.uxTables.FormattingEnabled = true;
            this.uxTables.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxTables.IsDataLoaded = false;
            this.uxTables.Name = "uxTables";
            this.uxTables.ShouldDelayLoad = true;
            this.uxTables.ShowMessageBoxOnDelayLoadError = true;
            this.uxTables.UseDisplayNameAttributeToDisplay = false;
            this.uxTables.UserDelayLoadData = null;
            this.uxTables.ValueChangedTimerTick = 1000;
            this.uxTables.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleTableSelectionChanged);
            this.uxTables.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleTablesDelayLoaded);
            this.uxTables.DropDown += new System.EventHandler(this.uxTables_DropDown);
            // 
            // uxInsertData
            // 
            this.uxInsertData.AllowUserToAddRows = false;
            this.uxInsertData.AllowUserToDeleteRows = false;
            this.uxInsertData.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxInsertData, "uxInsertData");
            this.uxInsertData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxInsertData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColumnName,
            this.uxValue});
            this.uxInsertData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxInsertData.CustomSecondarySortColumn = null;
            this.uxInsertData.CustomSecondarySortDescending = true;
            this.uxInsertData.CustomSortColumn = null;
            this.uxInsertData.CustomSortDescending = true;
            this.uxInsertData.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxInsertData.MultiSelect = false;
            this.uxInsertData.Name = "uxInsertData";
            this.uxInsertData.ReadOnly = true;
            this.uxInsertData.RowHeadersVisible = false;
            this.uxInsertData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxInsertData.StandardTab = true;
            this.uxInsertData.TabStop = false;
            this.uxInsertData.UseAdvancedKeyNavigation = false;
            this.uxInsertData.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.uxInsertData_CellMouseClick);
            this.uxInsertData.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.uxInsertData_ColumnWidthChanged);
            this.uxInsertData.SelectionChanged += new System.EventHandler(this.uxInsertData_SelectionChanged);
            this.uxInsertData.Click += new System.EventHandler(this.HandleInsertDataDoubleClicked);
            this.uxInsertData.DoubleClick += new System.EventHandler(this.HandleInsertDataDoubleClicked);
            // 
            // uxColumnName
            // 
            this.uxColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.ReadOnly = true;
            // 
            // uxSetValues
            // 
            resources.ApplyResources(this.uxSetValues, "uxSetValues");
            this.uxSetValues.Name = "uxSetValues";
            this.uxSetValues.UseVisualStyleBackColor = true;
            this.uxSetValues.Click += new System.EventHandler(this.HandleEditClicked);
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.Click += new System.EventHandler(this.HandleRefreshClicked);
            // 
            // uxCreateIdentityToken
            // 
            this.uxCreateIdentityToken.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxCreateIdentityToken.Checked = false;
            this.uxCreateIdentityToken.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxCreateIdentityToken.Image = null;
            resources.ApplyResources(this.uxCreateIdentityToken, "uxCreateIdentityToken");
            this.uxCreateIdentityToken.Name = "uxCreateIdentityToken";
            this.uxCreateIdentityToken.RightToLeftLayout = false;
            this.uxCreateIdentityToken.ThreeState = false;
            this.uxCreateIdentityToken.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // InsertDataEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxCreateIdentityToken);
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxSetValues);
            this.Controls.Add(this.uxTables);
            this.Controls.Add(this.uxInsertData);
            this.Name = "InsertDataEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxInsertData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Obnevio.UI.ComboBoxEx uxTables;
        private Obnevio.UI.DataGridViewEx uxInsertData;
        private System.Windows.Forms.Button uxSetValues;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxValue;
        private Obnevio.UI.FlatButton uxRefresh;
        private Obnevio.UI.LfCheckBox uxCreateIdentityToken;
    }
}
