namespace Obnevio.Workflow.Designer.Options
{
	partial class DUIOptions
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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DUIOptions));
            this.uxDefaultProfileLabel = new System.Windows.Forms.Label();
            this.uxDefaultProfile = new Obnevio.UI.LfWhiteComboBox();
            this.uxManageProfiles = new System.Windows.Forms.Button();
            this.uxUseStandardColors = new System.Windows.Forms.CheckBox();
            this.uxShowToolbar = new System.Windows.Forms.CheckBox();
            this.uxLargeIcons = new System.Windows.Forms.CheckBox();
            this.uxShowText = new System.Windows.Forms.CheckBox();
            this.uxValidateMetadata = new System.Windows.Forms.CheckBox();
            this.uxTrackCanvasFileVersions = new System.Windows.Forms.CheckBox();
            this.uxFlowPanel1 = new Obnevio.UI.FlowPanel();
            this.uxRecentFiles = new System.Windows.Forms.CheckBox();
            this.uxRecentFilesCount = new System.Windows.Forms.NumericUpDown();
            this.uxFlowPanel2 = new Obnevio.UI.FlowPanel();
            this.uxAutoSaveFrequency = new System.Windows.Forms.NumericUpDown();
            this.autosaveLabel = new System.Windows.Forms.Label();
            this.uxAutoSave = new System.Windows.Forms.CheckBox();
            this.uxFlowPanel3 = new Obnevio.UI.FlowPanel();
            this.uxGlobalUndoCount = new Obnevio.UI.LfNumericUpDown();
            this.uxLimitGlobalUndo = new System.Windows.Forms.CheckBox();
            this.uxOpenRecentWfx = new System.Windows.Forms.CheckBox();
            this.uxScanNetwork = new System.Windows.Forms.CheckBox();
            this.uxFlowPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRecentFilesCount)).BeginInit();
            this.uxFlowPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxAutoSaveFrequency)).BeginInit();
            this.uxFlowPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxGlobalUndoCount)).BeginInit();
            this.SuspendLayout();
            // 
            // uxDefaultProfileLabel
            // 
            resources.ApplyResources(this.uxDefaultProfileLabel, "uxDefaultProfileLabel");
            this.uxDefaultProfileLabel.Name = "uxDefaultProfileLabel";
            // 
            // uxDefaultProfile
            // 
            resources.ApplyResources(this.uxDefaultProfile, "uxDefaultProfile");
            this.uxDefaultProfile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxDefaultProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxDefaultProfile.FormattingEnabled = true;
            this.uxDefaultProfile.Name = "uxDefaultProfile";
            this.uxDefaultProfile.SelectedValueChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxManageProfiles
            // 
            resources.ApplyResources(this.uxManageProfiles, "uxManageProfiles");
            this.uxManageProfiles.Name = "uxManageProfiles";
            this.uxManageProfiles.UseVisualStyleBackColor = true;
            this.uxManageProfiles.Click += new System.EventHandler(this.ManageProfiles_Click);
            // 
            // uxUseStandardColors
            // 
            resources.ApplyResources(this.uxUseStandardColors, "uxUseStandardColors");
            this.uxUseStandardColors.Name = "uxUseStandardColors";
            this.uxUseStandardColors.UseVisualStyleBackColor = true;
            this.uxUseStandardColors.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxShowToolbar
            // 
            resources.ApplyResources(this.uxShowToolbar, "uxShowToolbar");
            this.uxShowToolbar.Checked = true;
            this.uxShowToolbar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxShowToolbar.Name = "uxShowToolbar";
            this.uxShowToolbar.UseVisualStyleBackColor = true;
            this.uxShowToolbar.CheckedChanged += new System.EventHandler(this.ShowToolbar_CheckedChanged);
            // 
            // uxLargeIcons
            // 
            resources.ApplyResources(this.uxLargeIcons, "uxLargeIcons");
            this.uxLargeIcons.Name = "uxLargeIcons";
            this.uxLargeIcons.UseVisualStyleBackColor = true;
            this.uxLargeIcons.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxShowText
            // 
            resources.ApplyResources(this.uxShowText, "uxShowText");
            this.uxShowText.Name = "uxShowText";
            this.uxShowText.UseVisualStyleBackColor = true;
            this.uxShowText.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxValidateMetadata
            // 
            resources.ApplyResources(this.uxValidateMetadata, "uxValidateMetadata");
            this.uxValidateMetadata.Name = "uxValidateMetadata";
            this.uxValidateMetadata.UseVisualStyleBackColor = true;
            this.uxValidateMetadata.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxTrackCanvasFileVersions
            // 
            resources.ApplyResources(this.uxTrackCanvasFileVersions, "uxTrackCanvasFileVersions");
            this.uxTrackCanvasFileVersions.Checked = true;
            this.uxTrackCanvasFileVersions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxTrackCanvasFileVersions.Name = "uxTrackCanvasFileVersions";
            this.uxTrackCanvasFileVersions.UseVisualStyleBackColor = true;
            this.uxTrackCanvasFileVersions.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxFlowPanel1
            // 
            this.uxFlowPanel1.Controls.Add(this.uxRecentFiles);
            this.uxFlowPanel1.Controls.Add(this.uxRecentFilesCount);
            resources.ApplyResources(this.uxFlowPanel1, "uxFlowPanel1");
            this.uxFlowPanel1.Name = "uxFlowPanel1";
            // 
            // uxRecentFiles
            // 
            resources.ApplyResources(this.uxRecentFiles, "uxRecentFiles");
            this.uxRecentFiles.Checked = true;
            this.uxRecentFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxRecentFiles.Name = "uxRecentFiles";
            this.uxRecentFiles.UseVisualStyleBackColor = true;
            this.uxRecentFiles.CheckedChanged += new System.EventHandler(this.RecentFiles_CheckedChanged);
            // 
            // uxRecentFilesCount
            // 
            resources.ApplyResources(this.uxRecentFilesCount, "uxRecentFilesCount");
            this.uxRecentFilesCount.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.uxRecentFilesCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxRecentFilesCount.Name = "uxRecentFilesCount";
            this.uxRecentFilesCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.uxRecentFilesCount.ValueChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxFlowPanel2
            // 
            this.uxFlowPanel2.ArrangeByTabOrder = true;
            this.uxFlowPanel2.Controls.Add(this.uxAutoSaveFrequency);
            this.uxFlowPanel2.Controls.Add(this.autosaveLabel);
            this.uxFlowPanel2.Controls.Add(this.uxAutoSave);
            resources.ApplyResources(this.uxFlowPanel2, "uxFlowPanel2");
            this.uxFlowPanel2.Name = "uxFlowPanel2";
            // 
            // uxAutoSaveFrequency
            // 
            resources.ApplyResources(this.uxAutoSaveFrequency, "uxAutoSaveFrequency");
            this.uxAutoSaveFrequency.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.uxAutoSaveFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxAutoSaveFrequency.Name = "uxAutoSaveFrequency";
            this.uxAutoSaveFrequency.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.uxAutoSaveFrequency.ValueChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // autosaveLabel
            // 
            resources.ApplyResources(this.autosaveLabel, "autosaveLabel");
            this.autosaveLabel.Name = "autosaveLabel";
            // 
            // uxAutoSave
            // 
            resources.ApplyResources(this.uxAutoSave, "uxAutoSave");
            this.uxAutoSave.Checked = true;
            this.uxAutoSave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxAutoSave.Name = "uxAutoSave";
            this.uxAutoSave.UseVisualStyleBackColor = true;
            this.uxAutoSave.CheckedChanged += new System.EventHandler(this.AutoSave_CheckedChanged);
            // 
            // uxFlowPanel3
            // 
            this.uxFlowPanel3.ArrangeByTabOrder = true;
            this.uxFlowPanel3.Controls.Add(this.uxGlobalUndoCount);
            this.uxFlowPanel3.Controls.Add(this.uxLimitGlobalUndo);
            resources.ApplyResources(this.uxFlowPanel3, "uxFlowPanel3");
            this.uxFlowPanel3.Name = "uxFlowPanel3";
            // 
            // uxGlobalUndoCount
            // 
            resources.ApplyResources(this.uxGlobalUndoCount, "uxGlobalUndoCount");
            this.uxGlobalUndoCount.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.uxGlobalUndoCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxGlobalUndoCount.Name = "uxGlobalUndoCount";
            this.uxGlobalUndoCount.UseCustomContextMenu = true;
            this.uxGlobalUndoCount.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.uxGlobalUndoCount.ValueChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxLimitGlobalUndo
            // 
            resources.ApplyResources(this.uxLimitGlobalUndo, "uxLimitGlobalUndo");
            this.uxLimitGlobalUndo.Checked = true;
            this.uxLimitGlobalUndo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxLimitGlobalUndo.Name = "uxLimitGlobalUndo";
            this.uxLimitGlobalUndo.UseVisualStyleBackColor = true;
            this.uxLimitGlobalUndo.CheckedChanged += new System.EventHandler(this.LimitGlobalUndo_CheckedChanged);
            // 
            // uxOpenRecentWfx
            // 
            resources.ApplyResources(this.uxOpenRecentWfx, "uxOpenRecentWfx");
            this.uxOpenRecentWfx.Name = "uxOpenRecentWfx";
            this.uxOpenRecentWfx.UseVisualStyleBackColor = true;
            this.uxOpenRecentWfx.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // uxScanNetwork
            // 
            resources.ApplyResources(this.uxScanNetwork, "uxScanNetwork");
            this.uxScanNetwork.Checked = true;
            this.uxScanNetwork.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxScanNetwork.Name = "uxScanNetwork";
            this.uxScanNetwork.UseVisualStyleBackColor = true;
            this.uxScanNetwork.CheckedChanged += new System.EventHandler(this.HandleItemChanged);
            // 
            // DUIOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxScanNetwork);
            this.Controls.Add(this.uxOpenRecentWfx);
            this.Controls.Add(this.uxTrackCanvasFileVersions);
            this.Controls.Add(this.uxValidateMetadata);
            this.Controls.Add(this.uxDefaultProfileLabel);
            this.Controls.Add(this.uxDefaultProfile);
            this.Controls.Add(this.uxManageProfiles);
            this.Controls.Add(this.uxUseStandardColors);
            this.Controls.Add(this.uxShowToolbar);
            this.Controls.Add(this.uxLargeIcons);
            this.Controls.Add(this.uxShowText);
            this.Controls.Add(this.uxFlowPanel1);
            this.Controls.Add(this.uxFlowPanel2);
            this.Controls.Add(this.uxFlowPanel3);
            this.Name = "DUIOptions";
            this.uxFlowPanel1.ResumeLayout(false);
            this.uxFlowPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRecentFilesCount)).EndInit();
            this.uxFlowPanel2.ResumeLayout(false);
            this.uxFlowPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxAutoSaveFrequency)).EndInit();
            this.uxFlowPanel3.ResumeLayout(false);
            this.uxFlowPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxGlobalUndoCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

        private System.Windows.Forms.Label uxDefaultProfileLabel;
        private Obnevio.UI.LfWhiteComboBox uxDefaultProfile;
        private System.Windows.Forms.Button uxManageProfiles;
        private System.Windows.Forms.CheckBox uxUseStandardColors;
        private System.Windows.Forms.CheckBox uxShowToolbar;
        private System.Windows.Forms.CheckBox uxLargeIcons;
        private System.Windows.Forms.CheckBox uxShowText;
        private System.Windows.Forms.CheckBox uxRecentFiles;
        private System.Windows.Forms.NumericUpDown uxRecentFilesCount;
        private System.Windows.Forms.CheckBox uxAutoSave;
        private System.Windows.Forms.NumericUpDown uxAutoSaveFrequency;
        private System.Windows.Forms.Label autosaveLabel;
        private Obnevio.UI.LfNumericUpDown uxGlobalUndoCount;
        private System.Windows.Forms.CheckBox uxLimitGlobalUndo;
        private Obnevio.UI.FlowPanel uxFlowPanel1;
        private Obnevio.UI.FlowPanel uxFlowPanel2;
        private Obnevio.UI.FlowPanel uxFlowPanel3;
        private System.Windows.Forms.CheckBox uxValidateMetadata;
        private System.Windows.Forms.CheckBox uxTrackCanvasFileVersions;
        private System.Windows.Forms.CheckBox uxOpenRecentWfx;
        private System.Windows.Forms.CheckBox uxScanNetwork;
	}
}
