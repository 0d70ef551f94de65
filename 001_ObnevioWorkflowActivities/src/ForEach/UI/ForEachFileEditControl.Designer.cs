namespace Obnevio.Workflow.Activities.ForEach.UI
{
    partial class ForEachFileEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForEachFileEditControl));
            this.uxValue = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxType = new Obnevio.UI.LfWhiteComboBox();
            this.uxTypeLabel = new System.Windows.Forms.Label();
            this.uxValueLabel = new System.Windows.Forms.Label();
            this.uxSearchPattern = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxIncludeSubFolders = new System.Windows.Forms.CheckBox();
            this.uxTypeContainer = new Obnevio.UI.FlowPanel();
            this.uxSearchHelp = new Obnevio.UI.HelpLink();
            this.uxIncludeSearch = new System.Windows.Forms.CheckBox();
            this.uxTypeContainer.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.ArrangeByTabOrder = true;
            this.uxValue.BackColor = System.Drawing.Color.Transparent;
            this.uxValue.CacheTokensForTextBox = false;
            this.uxValue.IsValidationWarning = false;
            this.uxValue.LoadChildrentActivityTokens = false;
            this.uxValue.MaxLength = 7000;
            this.uxValue.Name = "uxValue";
            this.uxValue.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.FillWidth;
            this.uxValue.ShowTokenDialogItem = true;
            this.uxValue.SupportsGoToDefinition = false;
            this.uxValue.SupportsTokenEditor = true;
            this.uxValue.TokenMenuModifier = null;
            this.uxValue.ValidationError = "";
            this.uxValue.ValidationErrors = null;
            resources.ApplyResources(this.uxType, "uxType");
            this.uxType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxType.FormattingEnabled = true;
            this.uxType.Name = "uxType";
            this.uxType.SelectedIndexChanged += new System.EventHandler(this.HandleSelectedObjectTypeChanged);
            resources.ApplyResources(this.uxTypeLabel, "uxTypeLabel");
            this.uxTypeLabel.Name = "uxTypeLabel";
            resources.ApplyResources(this.uxValueLabel, "uxValueLabel");
            this.uxValueLabel.Name = "uxValueLabel";
            resources.ApplyResources(this.uxSearchPattern, "uxSearchPattern");
            this.uxSearchPattern.ArrangeByTabOrder = true;
            this.uxSearchPattern.BackColor = System.Drawing.Color.Transparent;
            this.uxSearchPattern.CacheTokensForTextBox = false;
            this.uxSearchPattern.IsValidationWarning = false;
            this.uxSearchPattern.LoadChildrentActivityTokens = false;
            this.uxSearchPattern.MaxLength = 7000;
            this.uxSearchPattern.Name = "uxSearchPattern";
            this.uxSearchPattern.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.FillWidth;
            this.uxSearchPattern.ShowTokenDialogItem = true;
            this.uxSearchPattern.SupportsGoToDefinition = false;
            this.uxSearchPattern.SupportsTokenEditor = true;
            this.uxSearchPattern.TokenMenuModifier = null;
            this.uxSearchPattern.ValidationError = "";
            this.uxSearchPattern.ValidationErrors = null;
            resources.ApplyResources(this.uxIncludeSubFolders, "uxIncludeSubFolders");
            this.uxIncludeSubFolders.AutoEllipsis = true;
            this.uxIncludeSubFolders.Name = "uxIncludeSubFolders";
            this.uxIncludeSubFolders.UseVisualStyleBackColor = true;
            this.uxIncludeSubFolders.CheckedChanged += new System.EventHandler(this.HandleIncludeSubFoldersCheckChanged);
            resources.ApplyResources(this.uxTypeContainer, "uxTypeContainer");
            this.uxTypeContainer.ArrangeByTabOrder = true;
            this.uxTypeContainer.Controls.Add(this.uxTypeLabel);
            this.uxTypeContainer.Controls.Add(this.uxType);
            this.uxTypeContainer.Name = "uxTypeContainer";
            this.uxTypeContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.FillWidth;
            resources.ApplyResources(this.uxSearchHelp, "uxSearchHelp");
            this.uxSearchHelp.HelpLinkStyle = Obnevio.ComponentModel.HelpLinkStyle.Hyperlink;
            this.uxSearchHelp.Name = "uxSearchHelp";
            this.uxSearchHelp.SpaceBarClicksLink = false;
            this.uxSearchHelp.TabStop = false;
            this.uxSearchHelp.VideoUrl = (string)null;
            this.uxSearchHelp.WebsiteUrl = (string)null;
            this.uxSearchHelp.Click += new System.EventHandler(this.uxSearchHelp_Click);
            resources.ApplyResources(this.uxIncludeSearch, "uxIncludeSearch");
            this.uxIncludeSearch.AutoEllipsis = true;
            this.uxIncludeSearch.Name = "uxIncludeSearch";
            this.uxIncludeSearch.UseVisualStyleBackColor = true;
            this.uxIncludeSearch.CheckedChanged += new System.EventHandler(this.uxIncludeSearch_CheckedChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxIncludeSearch);
            this.Controls.Add(this.uxSearchHelp);
            this.Controls.Add(this.uxIncludeSubFolders);
            this.Controls.Add(this.uxSearchPattern);
            this.Controls.Add(this.uxValueLabel);
            this.Controls.Add(this.uxValue);
            this.Controls.Add(this.uxTypeContainer);
            this.Name = "ForEachFileEditControl";
            this.uxTypeContainer.ResumeLayout(false);
            this.uxTypeContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxValue;
        private Obnevio.UI.LfWhiteComboBox uxType;
        private System.Windows.Forms.Label uxTypeLabel;
        private System.Windows.Forms.Label uxValueLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxSearchPattern;
        private System.Windows.Forms.CheckBox uxIncludeSubFolders;
        private Obnevio.UI.FlowPanel uxTypeContainer;
        private Obnevio.UI.HelpLink uxSearchHelp;
        private System.Windows.Forms.CheckBox uxIncludeSearch;
    }
}
