namespace Obnevio.Workflow.Activities.Annotations.UI {
    partial class AddTextboxEditControl {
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
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTextboxEditControl));
            this.uxTextLabel = new System.Windows.Forms.Label();
            this.uxTextboxTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxTextboxPropsFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxTextSize = new Obnevio.UI.LfNumericUpDown();
            this.uxBackColor = new Obnevio.UI.ColorCombo();
            this.uxBackOpacity = new Obnevio.UI.LfNumericUpDown();
            this.uxRotation = new Obnevio.UI.LfWhiteComboBox();
            this.uxBorderColor = new Obnevio.UI.ColorCombo();
            this.uxBorderThickness = new Obnevio.UI.LfNumericUpDown();
            this.uxBorderStyle = new Obnevio.UI.LfWhiteComboBox();
            this.uxTextSizeLabel = new System.Windows.Forms.Label();
            this.uxBackColorLabel = new System.Windows.Forms.Label();
            this.uxBackOpacityLabel = new System.Windows.Forms.Label();
            this.uxRotationLabel = new System.Windows.Forms.Label();
            this.uxOutlineColorLabel = new System.Windows.Forms.Label();
            this.uxBorderThicknessLabel = new System.Windows.Forms.Label();
            this.uxBorderStyleLabel = new System.Windows.Forms.Label();
            this.uxPlacementControl = new Obnevio.Workflow.Activities.Annotations.UI.AnnotationPlacementControl();
            this.uxAppearanceLabel = new System.Windows.Forms.Label();
            this.uxBorderLabel = new System.Windows.Forms.Label();
            this.uxPlacementLabel = new System.Windows.Forms.Label();
            this.uxTextboxPropsFlowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxTextSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxBackOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxBorderThickness)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTextLabel
            // 
            resources.ApplyResources(this.uxTextLabel, "uxTextLabel");
            this.uxTextLabel.Name = "uxTextLabel";
            // 
            // uxTextboxTextbox
            // 
            resources.ApplyResources(this.uxTextboxTextbox, "uxTextboxTextbox");
            this.uxTextboxTextbox.ArrangeByTabOrder = true;
            this.uxTextboxTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxTextboxTextbox.CacheTokensForTextBox = false;
            this.uxTextboxTextbox.IsValidationWarning = false;
            this.uxTextboxTextbox.LoadChildrentActivityTokens = false;
            this.uxTextboxTextbox.MaxLength = 7000;
            this.uxTextboxTextbox.MultilineCount = 5;
            this.uxTextboxTextbox.Name = "uxTextboxTextbox";
            this.uxTextboxTextbox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            this.uxTextboxTextbox.ShowTokenDialogItem = true;
            this.uxTextboxTextbox.SupportsAcceptsReturn = true;
            this.uxTextboxTextbox.SupportsGoToDefinition = false;
            this.uxTextboxTextbox.SupportsTokenEditor = true;
            this.uxTextboxTextbox.TokenMenuModifier = null;
            this.uxTextboxTextbox.ValidationError = "";
            this.uxTextboxTextbox.ValidationErrors = null;
            // 
            // uxTextboxPropsFlowPanel
            // 
            resources.ApplyResources(this.uxTextboxPropsFlowPanel, "uxTextboxPropsFlowPanel");
            this.uxTextboxPropsFlowPanel.Control1 = this.uxTextSize;
            this.uxTextboxPropsFlowPanel.Control2 = this.uxBackColor;
            this.uxTextboxPropsFlowPanel.Control3 = this.uxBackOpacity;
            this.uxTextboxPropsFlowPanel.Control4 = this.uxRotation;
            this.uxTextboxPropsFlowPanel.Control5 = this.uxBorderColor;
            this.uxTextboxPropsFlowPanel.Control6 = this.uxBorderThickness;
            this.uxTextboxPropsFlowPanel.Control7 = this.uxBorderStyle;
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxTextSize);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBackColor);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBackOpacity);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxRotation);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBorderColor);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBorderThickness);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBorderStyle);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxTextSizeLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBackColorLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBackOpacityLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxRotationLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxOutlineColorLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBorderThicknessLabel);
            this.uxTextboxPropsFlowPanel.Controls.Add(this.uxBorderStyleLabel);
            this.uxTextboxPropsFlowPanel.Label1 = this.uxTextSizeLabel;
            this.uxTextboxPropsFlowPanel.Label2 = this.uxBackColorLabel;
            this.uxTextboxPropsFlowPanel.Label3 = this.uxBackOpacityLabel;
            this.uxTextboxPropsFlowPanel.Label4 = this.uxRotationLabel;
            this.uxTextboxPropsFlowPanel.Label5 = this.uxOutlineColorLabel;
            this.uxTextboxPropsFlowPanel.Label6 = this.uxBorderThicknessLabel;
            this.uxTextboxPropsFlowPanel.Label7 = this.uxBorderStyleLabel;
            this.uxTextboxPropsFlowPanel.MinimumControlWidth = 0;
            this.uxTextboxPropsFlowPanel.Name = "uxTextboxPropsFlowPanel";
            // 
            // uxTextSize
            // 
            resources.ApplyResources(this.uxTextSize, "uxTextSize");
            this.uxTextSize.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.uxTextSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxTextSize.Name = "uxTextSize";
            this.uxTextSize.UseCustomContextMenu = true;
            this.uxTextSize.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // uxBackColor
            // 
            this.uxBackColor.AllowChooseAnyColor = true;
            this.uxBackColor.AllowChooseTransparent = false;
            resources.ApplyResources(this.uxBackColor, "uxBackColor");
            this.uxBackColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxBackColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxBackColor.FormattingEnabled = true;
            this.uxBackColor.Items.AddRange(new object[] {
            resources.GetString("uxBackColor.Items")});
            this.uxBackColor.Name = "uxBackColor";
            this.uxBackColor.TransparentItemLabel = "";
            this.uxBackColor.SelectedIndexChanged += new System.EventHandler(this.HandlePropertyValueChanged);
            // 
            // uxBackOpacity
            // 
            resources.ApplyResources(this.uxBackOpacity, "uxBackOpacity");
            this.uxBackOpacity.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.uxBackOpacity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxBackOpacity.Name = "uxBackOpacity";
            this.uxBackOpacity.UseCustomContextMenu = true;
            this.uxBackOpacity.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            // 
            // uxRotation
            // 
            resources.ApplyResources(this.uxRotation, "uxRotation");
            this.uxRotation.DisplayMember = "0";
            this.uxRotation.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRotation.FormattingEnabled = true;
            this.uxRotation.Items.AddRange(new object[] {
            resources.GetString("uxRotation.Items"),
            resources.GetString("uxRotation.Items1"),
            resources.GetString("uxRotation.Items2"),
            resources.GetString("uxRotation.Items3")});
            this.uxRotation.Name = "uxRotation";
            this.uxRotation.ValueMember = "0";
            this.uxRotation.SelectedIndexChanged += new System.EventHandler(this.HandlePropertyValueChanged);
            // 
            // uxBorderColor
            // 
            this.uxBorderColor.AllowChooseAnyColor = true;
            this.uxBorderColor.AllowChooseTransparent = false;
            resources.ApplyResources(this.uxBorderColor, "uxBorderColor");
            this.uxBorderColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxBorderColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxBorderColor.FormattingEnabled = true;
            this.uxBorderColor.Items.AddRange(new object[] {
            resources.GetString("uxBorderColor.Items")});
            this.uxBorderColor.Name = "uxBorderColor";
            this.uxBorderColor.TransparentItemLabel = "";
            this.uxBorderColor.SelectedIndexChanged += new System.EventHandler(this.HandlePropertyValueChanged);
            // 
            // uxBorderThickness
            // 
            resources.ApplyResources(this.uxBorderThickness, "uxBorderThickness");
            this.uxBorderThickness.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.uxBorderThickness.Name = "uxBorderThickness";
            this.uxBorderThickness.UseCustomContextMenu = true;
            this.uxBorderThickness.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // uxBorderStyle
            // 
            resources.ApplyResources(this.uxBorderStyle, "uxBorderStyle");
            this.uxBorderStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxBorderStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxBorderStyle.FormattingEnabled = true;
            this.uxBorderStyle.Items.AddRange(new object[] {
            resources.GetString("uxBorderStyle.Items"),
            resources.GetString("uxBorderStyle.Items1"),
            resources.GetString("uxBorderStyle.Items2"),
            resources.GetString("uxBorderStyle.Items3"),
            resources.GetString("uxBorderStyle.Items4")});
            this.uxBorderStyle.Name = "uxBorderStyle";
            this.uxBorderStyle.SelectedIndexChanged += new System.EventHandler(this.HandlePropertyValueChanged);
            // 
            // uxTextSizeLabel
            // 
            resources.ApplyResources(this.uxTextSizeLabel, "uxTextSizeLabel");
            this.uxTextSizeLabel.Name = "uxTextSizeLabel";
            // 
            // uxBackColorLabel
            // 
            resources.ApplyResources(this.uxBackColorLabel, "uxBackColorLabel");
            this.uxBackColorLabel.Name = "uxBackColorLabel";
            // 
            // uxBackOpacityLabel
            // 
            resources.ApplyResources(this.uxBackOpacityLabel, "uxBackOpacityLabel");
            this.uxBackOpacityLabel.Name = "uxBackOpacityLabel";
            // 
            // uxRotationLabel
            // 
            resources.ApplyResources(this.uxRotationLabel, "uxRotationLabel");
            this.uxRotationLabel.Name = "uxRotationLabel";
            // 
            // uxOutlineColorLabel
            // 
            resources.ApplyResources(this.uxOutlineColorLabel, "uxOutlineColorLabel");
            this.uxOutlineColorLabel.Name = "uxOutlineColorLabel";
            // 
            // uxBorderThicknessLabel
            // 
            resources.ApplyResources(this.uxBorderThicknessLabel, "uxBorderThicknessLabel");
            this.uxBorderThicknessLabel.Name = "uxBorderThicknessLabel";
            // 
            // uxBorderStyleLabel
            // 
            resources.ApplyResources(this.uxBorderStyleLabel, "uxBorderStyleLabel");
            this.uxBorderStyleLabel.Name = "uxBorderStyleLabel";
            // 
            // uxPlacementControl
            // 
            resources.ApplyResources(this.uxPlacementControl, "uxPlacementControl");
            this.uxPlacementControl.Name = "uxPlacementControl";
            this.uxPlacementControl.ReadOnly = false;
            this.uxPlacementControl.RightToLeftLayout = false;
            // 
            // uxAppearanceLabel
            // 
            resources.ApplyResources(this.uxAppearanceLabel, "uxAppearanceLabel");
            this.uxAppearanceLabel.Name = "uxAppearanceLabel";
            // 
            // uxBorderLabel
            // 
            resources.ApplyResources(this.uxBorderLabel, "uxBorderLabel");
            this.uxBorderLabel.Name = "uxBorderLabel";
            // 
            // uxPlacementLabel
            // 
            resources.ApplyResources(this.uxPlacementLabel, "uxPlacementLabel");
            this.uxPlacementLabel.Name = "uxPlacementLabel";
            // 
            // AddTextboxEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxPlacementLabel);
            this.Controls.Add(this.uxBorderLabel);
            this.Controls.Add(this.uxAppearanceLabel);
            this.Controls.Add(this.uxTextboxPropsFlowPanel);
            this.Controls.Add(this.uxPlacementControl);
            this.Controls.Add(this.uxTextboxTextbox);
            this.Controls.Add(this.uxTextLabel);
            this.Name = "AddTextboxEditControl";
            this.uxTextboxPropsFlowPanel.ResumeLayout(false);
            this.uxTextboxPropsFlowPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxTextSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxBackOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxBorderThickness)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxTextLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxTextboxTextbox;
        private Obnevio.UI.FlowPanelWithLabels uxTextboxPropsFlowPanel;
        private Obnevio.UI.ColorCombo uxBackColor;
        private System.Windows.Forms.Label uxBackColorLabel;
        private System.Windows.Forms.Label uxOutlineColorLabel;
        private Obnevio.UI.ColorCombo uxBorderColor;
        private Obnevio.UI.LfNumericUpDown uxBackOpacity;
        private System.Windows.Forms.Label uxBackOpacityLabel;
        private Obnevio.UI.LfNumericUpDown uxBorderThickness;
        private System.Windows.Forms.Label uxBorderThicknessLabel;
        private Obnevio.UI.LfWhiteComboBox uxBorderStyle;
        private System.Windows.Forms.Label uxBorderStyleLabel;
        private System.Windows.Forms.Label uxTextSizeLabel;
        private Obnevio.UI.LfNumericUpDown uxTextSize;
        private Obnevio.UI.LfWhiteComboBox uxRotation;
        private System.Windows.Forms.Label uxRotationLabel;
        private AnnotationPlacementControl uxPlacementControl;
        private System.Windows.Forms.Label uxAppearanceLabel;
        private System.Windows.Forms.Label uxBorderLabel;
        private System.Windows.Forms.Label uxPlacementLabel;
    }
}
