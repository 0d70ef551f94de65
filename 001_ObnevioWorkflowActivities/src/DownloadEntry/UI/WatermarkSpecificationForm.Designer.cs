namespace Obnevio.Workflow.Activities.DownloadEntry.UI
{
    using Obnevio.UI;
    using Obnevio.Workflow.UI;

    partial class WatermarkSpecificationForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel uxWartermarkTextContainer;
        private TokenTextboxWithMenu uxFooterText;
        private LfLabel uxFooterLabel;
        private LfLabel uxHeaderPercent;
        private LfLabel uxHeaderLabel;
        private LfNumericUpDown uxHeaderNumber;
        private TokenTextboxWithMenu uxHeaderText;
        private LfLabel uxFooterPercent;
        private LfNumericUpDown uxFooterNumber;
        private TokenTextboxWithMenu uxWaterMarkText;
        private LfNumericUpDown uxWaterMarkNumber;
        private LfLabel uxWaterMarkPercent;
        private LfLabel uxRotationLabel;
        private LfLabel uxPositionLabel;
        private System.Windows.Forms.TableLayoutPanel uxPositionTable;
        private LfComboBox uxVerticalCombox;
        private LfComboBox uxHorizontalCombox;
        private LfLabel uxVerticalLabel;
        private LfLabel uxHorizontalLabel;
        private LfNumericUpDown uxAngleInput;
        private LfLabel uxIntensityLabel;
        private LfNumericUpDown uxIntensityInput;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.TableLayoutPanel uxRotationTable;
        private LfLabel uxAngleLabel;
        private System.Windows.Forms.TableLayoutPanel uxWatermarkConfigContainer;
        private LfLabel uxWaterMarkLabel;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatermarkSpecificationForm));
            this.uxWartermarkTextContainer = new System.Windows.Forms.TableLayoutPanel();
            this.uxWaterMarkLabel = new Obnevio.UI.LfLabel();
            this.uxFooterText = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFooterLabel = new Obnevio.UI.LfLabel();
            this.uxHeaderPercent = new Obnevio.UI.LfLabel();
            this.uxHeaderLabel = new Obnevio.UI.LfLabel();
            this.uxHeaderNumber = new Obnevio.UI.LfNumericUpDown();
            this.uxHeaderText = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFooterPercent = new Obnevio.UI.LfLabel();
            this.uxFooterNumber = new Obnevio.UI.LfNumericUpDown();
            this.uxWaterMarkText = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxWaterMarkNumber = new Obnevio.UI.LfNumericUpDown();
            this.uxWaterMarkPercent = new Obnevio.UI.LfLabel();
            this.uxPositionLabel = new Obnevio.UI.LfLabel();
            this.uxPositionTable = new System.Windows.Forms.TableLayoutPanel();
            this.uxVerticalCombox = new Obnevio.UI.LfComboBox();
            this.uxHorizontalCombox = new Obnevio.UI.LfComboBox();
            this.uxVerticalLabel = new Obnevio.UI.LfLabel();
            this.uxHorizontalLabel = new Obnevio.UI.LfLabel();
            this.uxRotationLabel = new Obnevio.UI.LfLabel();
            this.uxRotationTable = new System.Windows.Forms.TableLayoutPanel();
            this.uxIntensityInput = new Obnevio.UI.LfNumericUpDown();
            this.uxIntensityLabel = new Obnevio.UI.LfLabel();
            this.uxAngleInput = new Obnevio.UI.LfNumericUpDown();
            this.uxAngleLabel = new Obnevio.UI.LfLabel();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxWatermarkConfigContainer = new System.Windows.Forms.TableLayoutPanel();
            this.uxWartermarkTextContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxHeaderNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxFooterNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxWaterMarkNumber)).BeginInit();
            this.uxPositionTable.SuspendLayout();
            this.uxRotationTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxIntensityInput)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAngleInput)).BeginInit();
            this.uxWatermarkConfigContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxWartermarkTextContainer
            // 
            resources.ApplyResources(this.uxWartermarkTextContainer, "uxWartermarkTextContainer");
            this.uxWartermarkTextContainer.Controls.Add(this.uxWaterMarkLabel, 0, 2);
            this.uxWartermarkTextContainer.Controls.Add(this.uxFooterText, 1, 1);
            this.uxWartermarkTextContainer.Controls.Add(this.uxFooterLabel, 0, 1);
            this.uxWartermarkTextContainer.Controls.Add(this.uxHeaderPercent, 3, 0);
            this.uxWartermarkTextContainer.Controls.Add(this.uxHeaderLabel, 0, 0);
            this.uxWartermarkTextContainer.Controls.Add(this.uxHeaderNumber, 2, 0);
            this.uxWartermarkTextContainer.Controls.Add(this.uxHeaderText, 1, 0);
            this.uxWartermarkTextContainer.Controls.Add(this.uxFooterPercent, 3, 1);
            this.uxWartermarkTextContainer.Controls.Add(this.uxFooterNumber, 2, 1);
            this.uxWartermarkTextContainer.Controls.Add(this.uxWaterMarkText, 1, 2);
            this.uxWartermarkTextContainer.Controls.Add(this.uxWaterMarkNumber, 2, 2);
            this.uxWartermarkTextContainer.Controls.Add(this.uxWaterMarkPercent, 3, 2);
            this.uxWartermarkTextContainer.Name = "uxWartermarkTextContainer";
            // 
            // uxWaterMarkLabel
            // 
            resources.ApplyResources(this.uxWaterMarkLabel, "uxWaterMarkLabel");
            this.uxWaterMarkLabel.Name = "uxWaterMarkLabel";
            // 
            // uxFooterText
            // 
            resources.ApplyResources(this.uxFooterText, "uxFooterText");
            this.uxFooterText.ArrangeByTabOrder = true;
            this.uxFooterText.BackColor = System.Drawing.Color.Transparent;
            this.uxFooterText.CacheTokensForTextBox = false;
            this.uxFooterText.IsValidationWarning = false;
            this.uxFooterText.LoadChildrentActivityTokens = false;
            this.uxFooterText.MaxLength = 7000;
            this.uxFooterText.Name = "uxFooterText";
            this.uxFooterText.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            this.uxFooterText.ShowTokenDialogItem = true;
            this.uxFooterText.SupportsGoToDefinition = false;
            this.uxFooterText.SupportsTokenEditor = true;
            this.uxFooterText.TokenMenuModifier = null;
            this.uxFooterText.ValidationError = "";
            this.uxFooterText.ValidationErrors = null;
            // 
            // uxFooterLabel
            // 
            resources.ApplyResources(this.uxFooterLabel, "uxFooterLabel");
            this.uxFooterLabel.Name = "uxFooterLabel";
            // 
            // uxHeaderPercent
            // 
            resources.ApplyResources(this.uxHeaderPercent, "uxHeaderPercent");
            this.uxHeaderPercent.Name = "uxHeaderPercent";
            // 
            // uxHeaderLabel
            // 
            resources.ApplyResources(this.uxHeaderLabel, "uxHeaderLabel");
            this.uxHeaderLabel.Name = "uxHeaderLabel";
            // 
            // uxHeaderNumber
            // 
            resources.ApplyResources(this.uxHeaderNumber, "uxHeaderNumber");
            this.uxHeaderNumber.Name = "uxHeaderNumber";
            this.uxHeaderNumber.UseCustomContextMenu = true;
            // 
            // uxHeaderText
            // 
            resources.ApplyResources(this.uxHeaderText, "uxHeaderText");
            this.uxHeaderText.ArrangeByTabOrder = true;
            this.uxHeaderText.BackColor = System.Drawing.Color.Transparent;
            this.uxHeaderText.CacheTokensForTextBox = false;
            this.uxHeaderText.IsValidationWarning = false;
            this.uxHeaderText.LoadChildrentActivityTokens = false;
            this.uxHeaderText.MaxLength = 7000;
            this.uxHeaderText.Name = "uxHeaderText";
            this.uxHeaderText.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            this.uxHeaderText.ShowTokenDialogItem = true;
            this.uxHeaderText.SupportsGoToDefinition = false;
            this.uxHeaderText.SupportsTokenEditor = true;
            this.uxHeaderText.TokenMenuModifier = null;
            this.uxHeaderText.ValidationError = "";
            this.uxHeaderText.ValidationErrors = null;
            // 
            // uxFooterPercent
            // 
            resources.ApplyResources(this.uxFooterPercent, "uxFooterPercent");
            this.uxFooterPercent.Name = "uxFooterPercent";
            // 
            // uxFooterNumber
            // 
            resources.ApplyResources(this.uxFooterNumber, "uxFooterNumber");
            this.uxFooterNumber.Name = "uxFooterNumber";
            this.uxFooterNumber.UseCustomContextMenu = true;
            // 
            // uxWaterMarkText
            // 
            resources.ApplyResources(this.uxWaterMarkText, "uxWaterMarkText");
            this.uxWaterMarkText.ArrangeByTabOrder = true;
            this.uxWaterMarkText.BackColor = System.Drawing.Color.Transparent;
            this.uxWaterMarkText.CacheTokensForTextBox = false;
            this.uxWaterMarkText.IsValidationWarning = false;
            this.uxWaterMarkText.LoadChildrentActivityTokens = false;
            this.uxWaterMarkText.MaxLength = 7000;
            this.uxWaterMarkText.Name = "uxWaterMarkText";
            this.uxWaterMarkText.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            this.uxWaterMarkText.ShowTokenDialogItem = true;
            this.uxWaterMarkText.SupportsGoToDefinition = false;
            this.uxWaterMarkText.SupportsTokenEditor = true;
            this.uxWaterMarkText.TokenMenuModifier = null;
            this.uxWaterMarkText.ValidationError = "";
            this.uxWaterMarkText.ValidationErrors = null;
            // 
            // uxWaterMarkNumber
            // 
            resources.ApplyResources(this.uxWaterMarkNumber, "uxWaterMarkNumber");
            this.uxWaterMarkNumber.Name = "uxWaterMarkNumber";
            this.uxWaterMarkNumber.UseCustomContextMenu = true;
            // 
            // uxWaterMarkPercent
            // 
            resources.ApplyResources(this.uxWaterMarkPercent, "uxWaterMarkPercent");
            this.uxWaterMarkPercent.Name = "uxWaterMarkPercent";
            // 
            // uxPositionLabel
            // 
            resources.ApplyResources(this.uxPositionLabel, "uxPositionLabel");
            this.uxPositionLabel.Name = "uxPositionLabel";
            // 
            // uxPositionTable
            // 
            resources.ApplyResources(this.uxPositionTable, "uxPositionTable");
            this.uxPositionTable.Controls.Add(this.uxVerticalCombox, 1, 1);
            this.uxPositionTable.Controls.Add(this.uxHorizontalCombox, 1, 0);
            this.uxPositionTable.Controls.Add(this.uxVerticalLabel, 0, 1);
            this.uxPositionTable.Controls.Add(this.uxHorizontalLabel, 0, 0);
            this.uxPositionTable.Name = "uxPositionTable";
            // 
            // uxVerticalCombox
            // 
            resources.ApplyResources(this.uxVerticalCombox, "uxVerticalCombox");
            this.uxVerticalCombox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxVerticalCombox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxVerticalCombox.FormattingEnabled = true;
            this.uxVerticalCombox.Name = "uxVerticalCombox";
            // 
            // uxHorizontalCombox
            // 
            resources.ApplyResources(this.uxHorizontalCombox, "uxHorizontalCombox");
            this.uxHorizontalCombox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxHorizontalCombox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxHorizontalCombox.FormattingEnabled = true;
            this.uxHorizontalCombox.Name = "uxHorizontalCombox";
            // 
            // uxVerticalLabel
            // 
            resources.ApplyResources(this.uxVerticalLabel, "uxVerticalLabel");
            this.uxVerticalLabel.Name = "uxVerticalLabel";
            // 
            // uxHorizontalLabel
            // 
            resources.ApplyResources(this.uxHorizontalLabel, "uxHorizontalLabel");
            this.uxHorizontalLabel.Name = "uxHorizontalLabel";
            // 
            // uxRotationLabel
            // 
            resources.ApplyResources(this.uxRotationLabel, "uxRotationLabel");
            this.uxRotationLabel.Name = "uxRotationLabel";
            // 
            // uxRotationTable
            // 
            resources.ApplyResources(this.uxRotationTable, "uxRotationTable");
            this.uxRotationTable.Controls.Add(this.uxIntensityInput, 1, 1);
            this.uxRotationTable.Controls.Add(this.uxIntensityLabel, 0, 1);
            this.uxRotationTable.Controls.Add(this.uxAngleInput, 1, 0);
            this.uxRotationTable.Controls.Add(this.uxAngleLabel, 0, 0);
            this.uxRotationTable.Name = "uxRotationTable";
            // 
            // uxIntensityInput
            // 
            resources.ApplyResources(this.uxIntensityInput, "uxIntensityInput");
            this.uxIntensityInput.Name = "uxIntensityInput";
            this.uxIntensityInput.UseCustomContextMenu = true;
            // 
            // uxIntensityLabel
            // 
            resources.ApplyResources(this.uxIntensityLabel, "uxIntensityLabel");
            this.uxIntensityLabel.Name = "uxIntensityLabel";
            // 
            // uxAngleInput
            // 
            resources.ApplyResources(this.uxAngleInput, "uxAngleInput");
            this.uxAngleInput.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.uxAngleInput.Name = "uxAngleInput";
            this.uxAngleInput.UseCustomContextMenu = true;
            // 
            // uxAngleLabel
            // 
            resources.ApplyResources(this.uxAngleLabel, "uxAngleLabel");
            this.uxAngleLabel.Name = "uxAngleLabel";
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
            this.uxHelp.Click += new System.EventHandler(this.UxHelpClick);
            // 
            // uxWatermarkConfigContainer
            // 
            resources.ApplyResources(this.uxWatermarkConfigContainer, "uxWatermarkConfigContainer");
            this.uxWatermarkConfigContainer.Controls.Add(this.uxRotationTable, 1, 1);
            this.uxWatermarkConfigContainer.Controls.Add(this.uxPositionTable, 0, 1);
            this.uxWatermarkConfigContainer.Controls.Add(this.uxRotationLabel, 1, 0);
            this.uxWatermarkConfigContainer.Controls.Add(this.uxPositionLabel, 0, 0);
            this.uxWatermarkConfigContainer.Name = "uxWatermarkConfigContainer";
            // 
            // WatermarkSpecificationForm
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxWatermarkConfigContainer);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxWartermarkTextContainer);
            this.Name = "WatermarkSpecificationForm";
            this.uxWartermarkTextContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxHeaderNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxFooterNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxWaterMarkNumber)).EndInit();
            this.uxPositionTable.ResumeLayout(false);
            this.uxRotationTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxIntensityInput)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAngleInput)).EndInit();
            this.uxWatermarkConfigContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
