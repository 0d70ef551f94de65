namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class EntityStepInstructionsEditControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityStepInstructionsEditControl));
            this.uxResolutionLabel = new System.Windows.Forms.Label();
            this.uxResolution = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxInstructions = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxInstructionsLabel = new System.Windows.Forms.Label();
            this.uxResolutionContainer = new Obnevio.UI.FlowPanel();
            this.uxAfterDueDate = new System.Windows.Forms.Label();
            this.uxOverdueResolution = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxBeforeDueDate = new System.Windows.Forms.Label();
            this.uxResolutionContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxResolutionLabel
            // 
            resources.ApplyResources(this.uxResolutionLabel, "uxResolutionLabel");
            this.uxResolutionLabel.Name = "uxResolutionLabel";
            // 
            // uxResolution
            // 
            resources.ApplyResources(this.uxResolution, "uxResolution");
            this.uxResolution.ArrangeByTabOrder = true;
            this.uxResolution.BackColor = System.Drawing.Color.Transparent;
            this.uxResolution.CacheTokensForTextBox = false;
            this.uxResolution.IsValidationWarning = false;
            this.uxResolution.LoadChildrentActivityTokens = false;
            this.uxResolution.MultilineCount = 4;
            this.uxResolution.Name = "uxResolution";
            this.uxResolution.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.TextBoxes | Obnevio.UI.FlowPanel.AutoResize.FlowPanels)));
            this.uxResolution.ShowTokenDialogItem = true;
            this.uxResolution.SupportsAcceptsReturn = true;
            this.uxResolution.SupportsGoToDefinition = false;
            this.uxResolution.SupportsTokenEditor = true;
            this.uxResolution.TokenMenuModifier = null;
            this.uxResolution.ValidationError = "";
            this.uxResolution.ValidationErrors = null;
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.ArrangeByTabOrder = true;
            this.uxInstructions.BackColor = System.Drawing.Color.Transparent;
            this.uxInstructions.CacheTokensForTextBox = false;
            this.uxInstructions.IsValidationWarning = false;
            this.uxInstructions.LoadChildrentActivityTokens = false;
            this.uxInstructions.MultilineCount = 4;
            this.uxInstructions.Name = "uxInstructions";
            this.uxInstructions.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.TextBoxes | Obnevio.UI.FlowPanel.AutoResize.FlowPanels)));
            this.uxInstructions.ShowTokenDialogItem = true;
            this.uxInstructions.SupportsAcceptsReturn = true;
            this.uxInstructions.SupportsGoToDefinition = false;
            this.uxInstructions.SupportsTokenEditor = true;
            this.uxInstructions.TokenMenuModifier = null;
            this.uxInstructions.ValidationError = "";
            this.uxInstructions.ValidationErrors = null;
            // 
            // uxInstructionsLabel
            // 
            resources.ApplyResources(this.uxInstructionsLabel, "uxInstructionsLabel");
            this.uxInstructionsLabel.AutoEllipsis = true;
            this.uxInstructionsLabel.Name = "uxInstructionsLabel";
            // 
            // uxResolutionContainer
            // 
            resources.ApplyResources(this.uxResolutionContainer, "uxResolutionContainer");
            this.uxResolutionContainer.ArrangeByTabOrder = true;
            this.uxResolutionContainer.AutoSizeHeight = true;
            this.uxResolutionContainer.Controls.Add(this.uxAfterDueDate);
            this.uxResolutionContainer.Controls.Add(this.uxOverdueResolution);
            this.uxResolutionContainer.Controls.Add(this.uxResolution);
            this.uxResolutionContainer.Controls.Add(this.uxBeforeDueDate);
            this.uxResolutionContainer.Name = "uxResolutionContainer";
            this.uxResolutionContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // uxAfterDueDate
            // 
            resources.ApplyResources(this.uxAfterDueDate, "uxAfterDueDate");
            this.uxAfterDueDate.AutoEllipsis = true;
            this.uxAfterDueDate.Name = "uxAfterDueDate";
            // 
            // uxOverdueResolution
            // 
            resources.ApplyResources(this.uxOverdueResolution, "uxOverdueResolution");
            this.uxOverdueResolution.ArrangeByTabOrder = true;
            this.uxOverdueResolution.BackColor = System.Drawing.Color.Transparent;
            this.uxOverdueResolution.CacheTokensForTextBox = false;
            this.uxOverdueResolution.IsValidationWarning = false;
            this.uxOverdueResolution.LoadChildrentActivityTokens = false;
            this.uxOverdueResolution.MultilineCount = 4;
            this.uxOverdueResolution.Name = "uxOverdueResolution";
            this.uxOverdueResolution.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.TextBoxes | Obnevio.UI.FlowPanel.AutoResize.FlowPanels)));
            this.uxOverdueResolution.ShowTokenDialogItem = true;
            this.uxOverdueResolution.SupportsAcceptsReturn = true;
            this.uxOverdueResolution.SupportsGoToDefinition = false;
            this.uxOverdueResolution.SupportsTokenEditor = true;
            this.uxOverdueResolution.TokenMenuModifier = null;
            this.uxOverdueResolution.ValidationError = "";
            this.uxOverdueResolution.ValidationErrors = null;
            // 
            // uxBeforeDueDate
            // 
            resources.ApplyResources(this.uxBeforeDueDate, "uxBeforeDueDate");
            this.uxBeforeDueDate.AutoEllipsis = true;
            this.uxBeforeDueDate.Name = "uxBeforeDueDate";
            // 
            // EntityStepInstructionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxInstructionsLabel);
            this.Controls.Add(this.uxResolutionLabel);
            this.Controls.Add(this.uxResolutionContainer);
            this.Name = "EntityStepInstructionsEditControl";
            this.uxResolutionContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxResolutionLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxResolution;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxInstructions;
        private System.Windows.Forms.Label uxInstructionsLabel;
        private Obnevio.UI.FlowPanel uxResolutionContainer;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxOverdueResolution;
        private System.Windows.Forms.Label uxBeforeDueDate;
        private System.Windows.Forms.Label uxAfterDueDate;
    }
}
