namespace Obnevio.Workflow.Activities.Xml.UI
{
    partial class XmlNamespaceParameter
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
            this.uxPrefix = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxValue = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.SuspendLayout();
            // 
            // uxPrefix
            // 
            this.uxPrefix.ArrangeByTabOrder = true;
            this.uxPrefix.BackColor = System.Drawing.Color.Transparent;
            this.uxPrefix.CacheTokensForTextBox = false;
            this.uxPrefix.IsValidationWarning = false;
            this.uxPrefix.LoadChildrentActivityTokens = false;
            this.uxPrefix.Location = new System.Drawing.Point(0, 0);
            this.uxPrefix.Name = "uxNamespace";
            this.uxPrefix.NoTokensAvailableMessage = "There are no relevant tokens available.";
            this.uxPrefix.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.ControlsToRightAndBottom | Obnevio.UI.FlowPanel.AutoResize.LabelsToLeftAndTop)));
            this.uxPrefix.ShowTokenEditorText = null;
            this.uxPrefix.Size = new System.Drawing.Size(191, 20);
            this.uxPrefix.SupportsGoToDefinition = false;
            this.uxPrefix.SupportsTokenEditor = true;
            this.uxPrefix.TabIndex = 0;
            this.uxPrefix.TokenMenuModifier = null;
            this.uxPrefix.ValidationError = "";
            this.uxPrefix.ValidationErrors = null;
            // 
            // uxValue
            // 
            this.uxValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxValue.ArrangeByTabOrder = true;
            this.uxValue.BackColor = System.Drawing.Color.Transparent;
            this.uxValue.CacheTokensForTextBox = false;
            this.uxValue.IsValidationWarning = false;
            this.uxValue.LoadChildrentActivityTokens = false;
            this.uxValue.Location = new System.Drawing.Point(197, 0);
            this.uxValue.Name = "uxValue";
            this.uxValue.NoTokensAvailableMessage = "There are no relevant tokens available.";
            this.uxValue.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.ControlsToRightAndBottom | Obnevio.UI.FlowPanel.AutoResize.LabelsToLeftAndTop)));
            this.uxValue.ShowTokenEditorText = null;
            this.uxValue.Size = new System.Drawing.Size(232, 20);
            this.uxValue.SupportsGoToDefinition = false;
            this.uxValue.SupportsTokenEditor = true;
            this.uxValue.TabIndex = 3;
            this.uxValue.TokenMenuModifier = null;
            this.uxValue.ValidationError = "";
            this.uxValue.ValidationErrors = null;
            // 
            // XmlNamespaceParameter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxValue);
            this.Controls.Add(this.uxPrefix);
            this.Name = "XmlNamespaceParameter";
            this.Size = new System.Drawing.Size(432, 22);
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxPrefix;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxValue;
    }
}
