namespace Obnevio.Workflow.Activities.Scripting.UI
{
    partial class AdvancedScriptingOptionsEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedScriptingOptionsEditControl));
            this.uxCaption = new System.Windows.Forms.Label();
            this.uxServerDefault = new System.Windows.Forms.RadioButton();
            this.uxAsWarning = new System.Windows.Forms.RadioButton();
            this.uxAsError = new System.Windows.Forms.RadioButton();
            this.uxRetryable = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxCaption
            // 
            this.uxCaption.AutoEllipsis = true;
            resources.ApplyResources(this.uxCaption, "uxCaption");
            this.uxCaption.Name = "uxCaption";
            // 
            // uxServerDefault
            // 
            resources.ApplyResources(this.uxServerDefault, "uxServerDefault");
            this.uxServerDefault.Name = "uxServerDefault";
            this.uxServerDefault.TabStop = true;
            this.uxServerDefault.UseVisualStyleBackColor = true;
            this.uxServerDefault.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // uxAsWarning
            // 
            resources.ApplyResources(this.uxAsWarning, "uxAsWarning");
            this.uxAsWarning.Name = "uxAsWarning";
            this.uxAsWarning.TabStop = true;
            this.uxAsWarning.UseVisualStyleBackColor = true;
            this.uxAsWarning.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // uxAsError
            // 
            resources.ApplyResources(this.uxAsError, "uxAsError");
            this.uxAsError.Name = "uxAsError";
            this.uxAsError.TabStop = true;
            this.uxAsError.UseVisualStyleBackColor = true;
            this.uxAsError.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // uxRetryable
            // 
            this.uxRetryable.AutoEllipsis = true;
            resources.ApplyResources(this.uxRetryable, "uxRetryable");
            this.uxRetryable.Name = "uxRetryable";
            this.uxRetryable.UseVisualStyleBackColor = true;
            this.uxRetryable.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
            // 
            // AdvancedScriptingOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRetryable);
            this.Controls.Add(this.uxAsError);
            this.Controls.Add(this.uxAsWarning);
            this.Controls.Add(this.uxServerDefault);
            this.Controls.Add(this.uxCaption);
            this.Name = "AdvancedScriptingOptionsEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxCaption;
        private System.Windows.Forms.RadioButton uxServerDefault;
        private System.Windows.Forms.RadioButton uxAsWarning;
        private System.Windows.Forms.RadioButton uxAsError;
        private System.Windows.Forms.CheckBox uxRetryable;
    }
}
