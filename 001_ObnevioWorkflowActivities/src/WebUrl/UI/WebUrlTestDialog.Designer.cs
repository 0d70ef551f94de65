namespace Obnevio.Workflow.Activities.WebUrl.UI
{
    partial class WebUrlTestDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebUrlTestDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxProfile = new Obnevio.UI.LfWhiteComboBox();
            this.uxInstructionsLabel = new System.Windows.Forms.Label();
            this.uxEntryID = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.uxNoTokensMessage = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.uxTokens = new System.Windows.Forms.DataGridView();
            this.uxToken = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTestValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxEntryID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).BeginInit();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.uxHelp_Click);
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
            // uxProfile
            // 
            resources.ApplyResources(this.uxProfile, "uxProfile");
            this.uxProfile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxProfile.FormattingEnabled = true;
            this.uxProfile.Name = "uxProfile";
            // 
            // uxInstructionsLabel
            // 
            resources.ApplyResources(this.uxInstructionsLabel, "uxInstructionsLabel");
            this.uxInstructionsLabel.AutoEllipsis = true;
            this.uxInstructionsLabel.Name = "uxInstructionsLabel";
            // 
            // uxEntryID
            // 
            resources.ApplyResources(this.uxEntryID, "uxEntryID");
            this.uxEntryID.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.uxEntryID.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxEntryID.Name = "uxEntryID";
            this.uxEntryID.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxEntryID.ValueChanged += new System.EventHandler(this.uxEntryID_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.AutoEllipsis = true;
            this.label4.Name = "label4";
            // 
            // uxNoTokensMessage
            // 
            resources.ApplyResources(this.uxNoTokensMessage, "uxNoTokensMessage");
            this.uxNoTokensMessage.Name = "uxNoTokensMessage";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.AutoEllipsis = true;
            this.label3.Name = "label3";
            // 
            // uxTokens
            // 
            this.uxTokens.AllowUserToAddRows = false;
            resources.ApplyResources(this.uxTokens, "uxTokens");
            this.uxTokens.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxTokens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTokens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxToken,
            this.uxTestValue});
            this.uxTokens.MultiSelect = false;
            this.uxTokens.Name = "uxTokens";
            this.uxTokens.RowHeadersVisible = false;
            this.uxTokens.RowTemplate.DividerHeight = 1;
            this.uxTokens.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTokens.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            // 
            // uxToken
            // 
            this.uxToken.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.uxToken.DividerWidth = 1;
            resources.ApplyResources(this.uxToken, "uxToken");
            this.uxToken.Name = "uxToken";
            this.uxToken.ReadOnly = true;
            this.uxToken.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxTestValue
            // 
            this.uxTestValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxTestValue, "uxTestValue");
            this.uxTestValue.Name = "uxTestValue";
            this.uxTestValue.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTestValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // WebUrlTestDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxNoTokensMessage);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.uxTokens);
            this.Controls.Add(this.uxEntryID);
            this.Controls.Add(this.uxProfile);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.uxInstructionsLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebUrlTestDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxEntryID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;
        private Obnevio.UI.LfWhiteComboBox uxProfile;
        private System.Windows.Forms.Label uxInstructionsLabel;
        private System.Windows.Forms.NumericUpDown uxEntryID;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label uxNoTokensMessage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridView uxTokens;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxToken;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxTestValue;


    }
}
