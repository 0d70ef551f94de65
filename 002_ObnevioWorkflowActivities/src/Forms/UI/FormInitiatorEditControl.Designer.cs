namespace Obnevio.Workflow.Activities.Forms.UI
{
    partial class FormInitiatorEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormInitiatorEditControl));
            this.uxContainer = new System.Windows.Forms.Panel();
            this.uxUseWorkflow = new System.Windows.Forms.RadioButton();
            this.uxUseBinding = new System.Windows.Forms.RadioButton();
            this.uxBinding = new Obnevio.Workflow.UI.BindingControl();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxContainer
            // 
            this.uxContainer.Controls.Add(this.uxUseWorkflow);
            this.uxContainer.Controls.Add(this.uxUseBinding);
            this.uxContainer.Controls.Add(this.uxBinding);
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.Name = "uxContainer";
            // 
            // uxUseWorkflow
            // 
            resources.ApplyResources(this.uxUseWorkflow, "uxUseWorkflow");
            this.uxUseWorkflow.AutoEllipsis = true;
            this.uxUseWorkflow.Checked = true;
            this.uxUseWorkflow.Name = "uxUseWorkflow";
            this.uxUseWorkflow.TabStop = true;
            this.uxUseWorkflow.UseVisualStyleBackColor = true;
            this.uxUseWorkflow.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // uxUseBinding
            // 
            resources.ApplyResources(this.uxUseBinding, "uxUseBinding");
            this.uxUseBinding.AutoEllipsis = true;
            this.uxUseBinding.Name = "uxUseBinding";
            this.uxUseBinding.UseVisualStyleBackColor = true;
            this.uxUseBinding.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // uxBinding
            // 
            resources.ApplyResources(this.uxBinding, "uxBinding");
            this.uxBinding.AutoSizeHeight = true;
            this.uxBinding.Clearable = false;
            this.uxBinding.HandleNullBindingAsStartingEntry = false;
            this.uxBinding.HelpTopic = null;
            this.uxBinding.MinimumControlWidth = 0;
            this.uxBinding.Name = "uxBinding";
            this.uxBinding.ReadOnly = false;
            this.uxBinding.WarningPromptForBindingChange = null;
            // 
            // FormInitiatorEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxContainer);
            this.Name = "FormInitiatorEditControl";
            this.uxContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel uxContainer;
        private System.Windows.Forms.RadioButton uxUseWorkflow;
        private System.Windows.Forms.RadioButton uxUseBinding;
        private Obnevio.Workflow.UI.BindingControl uxBinding;
    }
}
