namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class UpdateDueDateEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDueDateEditControl));
            this.uxDurationEditControl = new Obnevio.Workflow.Activities.UI.DurationEditControl();
            this.uxRemoveDueDate = new System.Windows.Forms.RadioButton();
            this.uxUpdateDueDate = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // uxDurationEditControl
            // 
            resources.ApplyResources(this.uxDurationEditControl, "uxDurationEditControl");
            this.uxDurationEditControl.Context = null;
            this.uxDurationEditControl.IsValid = true;
            this.uxDurationEditControl.Name = "uxDurationEditControl";
            this.uxDurationEditControl.Provider = null;
            this.uxDurationEditControl.ReadOnly = false;
            this.uxDurationEditControl.RightToLeftLayout = false;
            this.uxDurationEditControl.Theme = null;
            this.uxDurationEditControl.TypeConverter = null;
            this.uxDurationEditControl.UITypeEditor = null;
            this.uxDurationEditControl.ValidationMessage = null;
            this.uxDurationEditControl.Value = null;
            // 
            // uxRemoveDueDate
            // 
            resources.ApplyResources(this.uxRemoveDueDate, "uxRemoveDueDate");
            this.uxRemoveDueDate.AutoEllipsis = true;
            this.uxRemoveDueDate.Name = "uxRemoveDueDate";
            this.uxRemoveDueDate.TabStop = true;
            this.uxRemoveDueDate.UseVisualStyleBackColor = true;
            // 
            // uxUpdateDueDate
            // 
            resources.ApplyResources(this.uxUpdateDueDate, "uxUpdateDueDate");
            this.uxUpdateDueDate.AutoEllipsis = true;
            this.uxUpdateDueDate.Checked = true;
            this.uxUpdateDueDate.Name = "uxUpdateDueDate";
            this.uxUpdateDueDate.TabStop = true;
            this.uxUpdateDueDate.UseVisualStyleBackColor = true;
            this.uxUpdateDueDate.CheckedChanged += new System.EventHandler(this.uxHasADueDate_CheckedChanged);
            // 
            // UpdateDueDateEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxUpdateDueDate);
            this.Controls.Add(this.uxRemoveDueDate);
            this.Controls.Add(this.uxDurationEditControl);
            this.Name = "UpdateDueDateEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.Workflow.Activities.UI.DurationEditControl uxDurationEditControl;
        private System.Windows.Forms.RadioButton uxRemoveDueDate;
        private System.Windows.Forms.RadioButton uxUpdateDueDate;
    }
}
