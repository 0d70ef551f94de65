namespace Obnevio.Workflow.Activities.ScheduleOcr.UI
{
    partial class AdditionalOcrOptionsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalOcrOptionsDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxDeskew = new System.Windows.Forms.CheckBox();
            this.uxHorizontalLineRemoval = new System.Windows.Forms.CheckBox();
            this.uxRotate = new System.Windows.Forms.CheckBox();
            this.uxDespeckle = new System.Windows.Forms.CheckBox();
            this.uxRotationFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxRotateByRadio = new System.Windows.Forms.RadioButton();
            this.uxDegrees = new Obnevio.Workflow.UI.TokenComboBoxWithMenu();
            this.uxDegreesLabel = new System.Windows.Forms.Label();
            this.uxVerticalLineRemoval = new System.Windows.Forms.CheckBox();
            this.uxDespeckleFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxPixelsLabel = new System.Windows.Forms.Label();
            this.uxSpeckleSize = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxDespecleLabel = new System.Windows.Forms.Label();
            this.uxAutomaticRotateRadio = new System.Windows.Forms.RadioButton();
            this.uxRotationFlowPanel.SuspendLayout();
            this.uxDespeckleFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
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
            // uxDeskew
            // 
            resources.ApplyResources(this.uxDeskew, "uxDeskew");
            this.uxDeskew.Name = "uxDeskew";
            this.uxDeskew.UseVisualStyleBackColor = true;
            this.uxDeskew.CheckedChanged += new System.EventHandler(this.HandleOptionChanged);
            // 
            // uxHorizontalLineRemoval
            // 
            resources.ApplyResources(this.uxHorizontalLineRemoval, "uxHorizontalLineRemoval");
            this.uxHorizontalLineRemoval.Name = "uxHorizontalLineRemoval";
            this.uxHorizontalLineRemoval.UseVisualStyleBackColor = true;
            // 
            // uxRotate
            // 
            resources.ApplyResources(this.uxRotate, "uxRotate");
            this.uxRotate.Name = "uxRotate";
            this.uxRotate.UseVisualStyleBackColor = true;
            this.uxRotate.CheckedChanged += new System.EventHandler(this.HandleOptionChanged);
            // 
            // uxDespeckle
            // 
            resources.ApplyResources(this.uxDespeckle, "uxDespeckle");
            this.uxDespeckle.Name = "uxDespeckle";
            this.uxDespeckle.UseVisualStyleBackColor = true;
            this.uxDespeckle.CheckedChanged += new System.EventHandler(this.HandleOptionChanged);
            // 
            // uxRotationFlowPanel
            // 
            resources.ApplyResources(this.uxRotationFlowPanel, "uxRotationFlowPanel");
            this.uxRotationFlowPanel.ArrangeByTabOrder = true;
            this.uxRotationFlowPanel.Controls.Add(this.uxRotateByRadio);
            this.uxRotationFlowPanel.Controls.Add(this.uxDegrees);
            this.uxRotationFlowPanel.Controls.Add(this.uxDegreesLabel);
            this.uxRotationFlowPanel.Name = "uxRotationFlowPanel";
            this.uxRotationFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ToLeftEdgeOfControlToLeft;
            // 
            // uxRotateByRadio
            // 
            resources.ApplyResources(this.uxRotateByRadio, "uxRotateByRadio");
            this.uxRotateByRadio.Name = "uxRotateByRadio";
            this.uxRotateByRadio.TabStop = true;
            this.uxRotateByRadio.UseVisualStyleBackColor = true;
            this.uxRotateByRadio.CheckedChanged += new System.EventHandler(this.uxRotateByRadio_CheckedChanged);
            // 
            // uxDegrees
            // 
            resources.ApplyResources(this.uxDegrees, "uxDegrees");
            this.uxDegrees.ArrangeByTabOrder = true;
            this.uxDegrees.BackColor = System.Drawing.Color.Transparent;
            this.uxDegrees.AutoSizeHeight = true;
            this.uxDegrees.CacheTokensForTextBox = false;
            this.uxDegrees.IsValidationWarning = false;
            this.uxDegrees.LoadChildrentActivityTokens = false;
            this.uxDegrees.Name = "uxDegrees";
            this.uxDegrees.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ToLeftEdgeOfControlToLeft;
            this.uxDegrees.ShowTokenDialogItem = true;
            this.uxDegrees.SupportsTokenEditor = true;
            this.uxDegrees.SupportsGoToDefinition = false;
            this.uxDegrees.TokenMenuModifier = null;
            this.uxDegrees.ValidationError = "";
            this.uxDegrees.ValidationErrors = null;
            // 
            // uxDegreesLabel
            // 
            resources.ApplyResources(this.uxDegreesLabel, "uxDegreesLabel");
            this.uxDegreesLabel.Name = "uxDegreesLabel";
            // 
            // uxVerticalLineRemoval
            // 
            resources.ApplyResources(this.uxVerticalLineRemoval, "uxVerticalLineRemoval");
            this.uxVerticalLineRemoval.Name = "uxVerticalLineRemoval";
            this.uxVerticalLineRemoval.UseVisualStyleBackColor = true;
            // 
            // uxDespeckleFlowPanel
            // 
            resources.ApplyResources(this.uxDespeckleFlowPanel, "uxDespeckleFlowPanel");
            this.uxDespeckleFlowPanel.ArrangeByTabOrder = true;
            this.uxDespeckleFlowPanel.Controls.Add(this.uxPixelsLabel);
            this.uxDespeckleFlowPanel.Controls.Add(this.uxSpeckleSize);
            this.uxDespeckleFlowPanel.Name = "uxDespeckleFlowPanel";
            // 
            // uxPixelsLabel
            // 
            resources.ApplyResources(this.uxPixelsLabel, "uxPixelsLabel");
            this.uxPixelsLabel.Name = "uxPixelsLabel";
            // 
            // uxSpeckleSize
            // 
            resources.ApplyResources(this.uxSpeckleSize, "uxSpeckleSize");
            this.uxSpeckleSize.ArrangeByTabOrder = true;
            this.uxSpeckleSize.BackColor = System.Drawing.Color.Transparent;
            this.uxSpeckleSize.DisplayFormat = null;
            this.uxSpeckleSize.IsValidationWarning = false;
            this.uxSpeckleSize.LoadChildrentActivityTokens = false;
            this.uxSpeckleSize.Name = "uxSpeckleSize";
            this.uxSpeckleSize.ReplaceNonTokenValues = true;
            this.uxSpeckleSize.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ToLeftEdgeOfControlToLeft;
            this.uxSpeckleSize.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.uxSpeckleSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxSpeckleSize.ReplaceBlankWithMinimum = false;
            this.uxSpeckleSize.ShowTokenDialogItem = true;
            this.uxSpeckleSize.SupportsTokenEditor = true;
            this.uxSpeckleSize.SupportsGoToDefinition = false;
            this.uxSpeckleSize.TokenMenuModifier = null;
            this.uxSpeckleSize.ValidationError = "";
            this.uxSpeckleSize.ValidationErrors = null;
            this.uxSpeckleSize.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxDespecleLabel
            // 
            resources.ApplyResources(this.uxDespecleLabel, "uxDespecleLabel");
            this.uxDespecleLabel.Name = "uxDespecleLabel";
            // 
            // uxAutomaticRotateRadio
            // 
            resources.ApplyResources(this.uxAutomaticRotateRadio, "uxAutomaticRotateRadio");
            this.uxAutomaticRotateRadio.Checked = true;
            this.uxAutomaticRotateRadio.Name = "uxAutomaticRotateRadio";
            this.uxAutomaticRotateRadio.TabStop = true;
            this.uxAutomaticRotateRadio.UseVisualStyleBackColor = true;
            this.uxAutomaticRotateRadio.CheckedChanged += new System.EventHandler(this.uxAutomaticRotateRadio_CheckedChanged);
            // 
            // AdditionalOcrOptionsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxAutomaticRotateRadio);
            this.Controls.Add(this.uxDespecleLabel);
            this.Controls.Add(this.uxRotate);
            this.Controls.Add(this.uxDespeckleFlowPanel);
            this.Controls.Add(this.uxDespeckle);
            this.Controls.Add(this.uxVerticalLineRemoval);
            this.Controls.Add(this.uxHorizontalLineRemoval);
            this.Controls.Add(this.uxDeskew);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxRotationFlowPanel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Additional Ocr Options";
            this.Name = "AdditionalOcrOptionsDialog";
            this.uxRotationFlowPanel.ResumeLayout(false);
            this.uxRotationFlowPanel.PerformLayout();
            this.uxDespeckleFlowPanel.ResumeLayout(false);
            this.uxDespeckleFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.CheckBox uxDeskew;
        private System.Windows.Forms.CheckBox uxHorizontalLineRemoval;
        private System.Windows.Forms.CheckBox uxRotate;
        private System.Windows.Forms.CheckBox uxDespeckle;
        private Obnevio.UI.FlowPanel uxRotationFlowPanel;
        private System.Windows.Forms.Label uxDegreesLabel;
        private System.Windows.Forms.CheckBox uxVerticalLineRemoval;
        private Obnevio.UI.FlowPanel uxDespeckleFlowPanel;
        private System.Windows.Forms.Label uxPixelsLabel;
        private Workflow.UI.TokenSpinControlWithMenu uxSpeckleSize;
        private System.Windows.Forms.Label uxDespecleLabel;
        private Workflow.UI.TokenComboBoxWithMenu uxDegrees;
        private System.Windows.Forms.RadioButton uxRotateByRadio;
        private System.Windows.Forms.RadioButton uxAutomaticRotateRadio;
    }
}
