namespace Obnevio.Workflow.Activities.Annotations.UI
{
    partial class AnnotationPlacementControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationPlacementControl));
            this.uxLocationLabel = new System.Windows.Forms.Label();
            this.uxLocationCombo = new Obnevio.UI.LfWhiteComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.uxX = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.label3 = new System.Windows.Forms.Label();
            this.uxY = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxMergingOptionLabel = new System.Windows.Forms.Label();
            this.uxMergingOption = new Obnevio.UI.LfWhiteComboBox();
            this.uxPointsPanel = new Obnevio.UI.RtlPanel();
            this.uxMergingOptionContainer = new Obnevio.UI.RtlPanel();
            this.uxMergingOptionLabelContainer = new Obnevio.UI.FlowPanel();
            this.uxMergingOptionHelpLink = new Obnevio.UI.HelpLink();
            this.uxPageRange = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxPageLabel = new System.Windows.Forms.Label();
            this.uxPageAndLocationFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxPointsPanel.SuspendLayout();
            this.uxMergingOptionContainer.SuspendLayout();
            this.uxMergingOptionLabelContainer.SuspendLayout();
            this.uxPageAndLocationFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxLocationLabel
            // 
            resources.ApplyResources(this.uxLocationLabel, "uxLocationLabel");
            this.uxLocationLabel.Name = "uxLocationLabel";
            // 
            // uxLocationCombo
            // 
            resources.ApplyResources(this.uxLocationCombo, "uxLocationCombo");
            this.uxLocationCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxLocationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxLocationCombo.FormattingEnabled = true;
            this.uxLocationCombo.Name = "uxLocationCombo";
            this.uxLocationCombo.SelectedIndexChanged += new System.EventHandler(this.HandleLocationOptionChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxX
            // 
            resources.ApplyResources(this.uxX, "uxX");
            this.uxX.ArrangeByTabOrder = true;
            this.uxX.BackColor = System.Drawing.Color.Transparent;
            this.uxX.CacheTokensForTextBox = false;
            this.uxX.DisplayFormat = null;
            this.uxX.IsValidationWarning = false;
            this.uxX.LoadChildrentActivityTokens = false;
            this.uxX.Name = "uxX";
            this.uxX.ReplaceBlankWithMinimum = false;
            this.uxX.ReplaceNonTokenValues = true;
            this.uxX.ShowTokenDialogItem = true;
            this.uxX.SupportsGoToDefinition = false;
            this.uxX.SupportsTokenEditor = true;
            this.uxX.TokenMenuModifier = null;
            this.uxX.ValidationError = "";
            this.uxX.ValidationErrors = null;
            this.uxX.WarningTokenColor = System.Drawing.Color.FromArgb(255, 100, 0);
            // 
            // label3
            // 
            this.label3.AutoEllipsis = true;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxY
            // 
            resources.ApplyResources(this.uxY, "uxY");
            this.uxY.ArrangeByTabOrder = true;
            this.uxY.BackColor = System.Drawing.Color.Transparent;
            this.uxY.CacheTokensForTextBox = false;
            this.uxY.DisplayFormat = null;
            this.uxY.IsValidationWarning = false;
            this.uxY.LoadChildrentActivityTokens = false;
            this.uxY.Name = "uxY";
            this.uxY.ReplaceBlankWithMinimum = false;
            this.uxY.ReplaceNonTokenValues = true;
            this.uxY.ShowTokenDialogItem = true;
            this.uxY.SupportsGoToDefinition = false;
            this.uxY.SupportsTokenEditor = true;
            this.uxY.TokenMenuModifier = null;
            this.uxY.ValidationError = "";
            this.uxY.ValidationErrors = null;
            this.uxY.WarningTokenColor = System.Drawing.Color.FromArgb(255, 100, 0);
            // 
            // uxMergingOptionLabel
            // 
            this.uxMergingOptionLabel.AutoEllipsis = true;
            resources.ApplyResources(this.uxMergingOptionLabel, "uxMergingOptionLabel");
            this.uxMergingOptionLabel.Name = "uxMergingOptionLabel";
            // 
            // uxMergingOption
            // 
            resources.ApplyResources(this.uxMergingOption, "uxMergingOption");
            this.uxMergingOption.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxMergingOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxMergingOption.FormattingEnabled = true;
            this.uxMergingOption.Name = "uxMergingOption";
            this.uxMergingOption.SelectedIndexChanged += new System.EventHandler(this.HandleOptionChanged);
            // 
            // uxPointsPanel
            // 
            resources.ApplyResources(this.uxPointsPanel, "uxPointsPanel");
            this.uxPointsPanel.Controls.Add(this.uxX);
            this.uxPointsPanel.Controls.Add(this.uxY);
            this.uxPointsPanel.Controls.Add(this.label3);
            this.uxPointsPanel.Controls.Add(this.label2);
            this.uxPointsPanel.Name = "uxPointsPanel";
            this.uxPointsPanel.RightToLeftLayout = false;
            // 
            // uxMergingOptionContainer
            // 
            resources.ApplyResources(this.uxMergingOptionContainer, "uxMergingOptionContainer");
            this.uxMergingOptionContainer.Controls.Add(this.uxMergingOption);
            this.uxMergingOptionContainer.Controls.Add(this.uxMergingOptionLabelContainer);
            this.uxMergingOptionContainer.Name = "uxMergingOptionContainer";
            this.uxMergingOptionContainer.RightToLeftLayout = false;
            // 
            // uxMergingOptionLabelContainer
            // 
            resources.ApplyResources(this.uxMergingOptionLabelContainer, "uxMergingOptionLabelContainer");
            this.uxMergingOptionLabelContainer.ArrangeByTabOrder = true;
            this.uxMergingOptionLabelContainer.Controls.Add(this.uxMergingOptionHelpLink);
            this.uxMergingOptionLabelContainer.Controls.Add(this.uxMergingOptionLabel);
            this.uxMergingOptionLabelContainer.Name = "uxMergingOptionLabelContainer";
            // 
            // uxMergingOptionHelpLink
            // 
            resources.ApplyResources(this.uxMergingOptionHelpLink, "uxMergingOptionHelpLink");
            this.uxMergingOptionHelpLink.HelpLinkStyle = default(Obnevio.ComponentModel.HelpLinkStyle);
            this.uxMergingOptionHelpLink.Name = "uxMergingOptionHelpLink";
            this.uxMergingOptionHelpLink.SpaceBarClicksLink = true;
            this.uxMergingOptionHelpLink.TabStop = false;
            this.uxMergingOptionHelpLink.ToolTipDuration = 15000;
            this.uxMergingOptionHelpLink.VideoUrl = null;
            this.uxMergingOptionHelpLink.WebsiteUrl = null;
            // 
            // uxPageRange
            // 
            resources.ApplyResources(this.uxPageRange, "uxPageRange");
            this.uxPageRange.ArrangeByTabOrder = true;
            this.uxPageRange.BackColor = System.Drawing.Color.Transparent;
            this.uxPageRange.CacheTokensForTextBox = false;
            this.uxPageRange.DisplayFormat = null;
            this.uxPageRange.IsValidationWarning = false;
            this.uxPageRange.LoadChildrentActivityTokens = false;
            this.uxPageRange.Minimum = 1m;
            this.uxPageRange.Name = "uxPageRange";
            this.uxPageRange.ReplaceBlankWithMinimum = false;
            this.uxPageRange.ReplaceNonTokenValues = true;
            this.uxPageRange.ShowTokenDialogItem = true;
            this.uxPageRange.SupportsGoToDefinition = false;
            this.uxPageRange.SupportsTokenEditor = true;
            this.uxPageRange.TokenMenuModifier = null;
            this.uxPageRange.ValidationError = "";
            this.uxPageRange.ValidationErrors = null;
            this.uxPageRange.WarningTokenColor = System.Drawing.Color.FromArgb(255, 100, 0);
            // 
            // uxPageLabel
            // 
            resources.ApplyResources(this.uxPageLabel, "uxPageLabel");
            this.uxPageLabel.Name = "uxPageLabel";
            // 
            // uxPageAndLocationFlowPanel
            // 
            resources.ApplyResources(this.uxPageAndLocationFlowPanel, "uxPageAndLocationFlowPanel");
            this.uxPageAndLocationFlowPanel.AutoSizeHeight = true;
            this.uxPageAndLocationFlowPanel.Control1 = this.uxPageRange;
            this.uxPageAndLocationFlowPanel.Control2 = this.uxLocationCombo;
            this.uxPageAndLocationFlowPanel.Control3 = this.uxPointsPanel;
            this.uxPageAndLocationFlowPanel.Controls.Add(this.uxPageRange);
            this.uxPageAndLocationFlowPanel.Controls.Add(this.uxLocationCombo);
            this.uxPageAndLocationFlowPanel.Controls.Add(this.uxPointsPanel);
            this.uxPageAndLocationFlowPanel.Controls.Add(this.uxPageLabel);
            this.uxPageAndLocationFlowPanel.Controls.Add(this.uxLocationLabel);
            this.uxPageAndLocationFlowPanel.Label1 = this.uxPageLabel;
            this.uxPageAndLocationFlowPanel.Label2 = this.uxLocationLabel;
            this.uxPageAndLocationFlowPanel.MinimumControlWidth = 0;
            this.uxPageAndLocationFlowPanel.Name = "uxPageAndLocationFlowPanel";
            // 
            // AnnotationPlacementControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxMergingOptionContainer);
            this.Controls.Add(this.uxPageAndLocationFlowPanel);
            this.DoubleBuffered = true;
            this.Name = "AnnotationPlacementControl";
            this.uxPointsPanel.ResumeLayout(false);
            this.uxPointsPanel.PerformLayout();
            this.uxMergingOptionContainer.ResumeLayout(false);
            this.uxMergingOptionLabelContainer.ResumeLayout(false);
            this.uxMergingOptionLabelContainer.PerformLayout();
            this.uxPageAndLocationFlowPanel.ResumeLayout(false);
            this.uxPageAndLocationFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label uxLocationLabel;
        private Obnevio.UI.LfWhiteComboBox uxLocationCombo;
        private System.Windows.Forms.Label label2;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxX;
        private System.Windows.Forms.Label label3;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxY;
        private System.Windows.Forms.Label uxMergingOptionLabel;
        private Obnevio.UI.RtlPanel uxPointsPanel;
        private Obnevio.UI.RtlPanel uxMergingOptionContainer;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxPageRange;
        private System.Windows.Forms.Label uxPageLabel;
        private Obnevio.UI.HelpLink uxMergingOptionHelpLink;
        private Obnevio.UI.FlowPanelWithLabels uxPageAndLocationFlowPanel;
        private Obnevio.UI.FlowPanel uxMergingOptionLabelContainer;
        private Obnevio.UI.LfWhiteComboBox uxMergingOption;
    }
}
