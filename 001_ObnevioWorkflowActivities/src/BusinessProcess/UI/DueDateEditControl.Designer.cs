namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class DueDateEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DueDateEditControl));
            this.uxHasADueDate = new Obnevio.UI.AutoSizingCheckBox();
            this.uxDurationEditControl = new Obnevio.Workflow.Activities.UI.DurationEditControl();
            this.SuspendLayout();
            // 
            // uxHasADueDate
            // 
            resources.ApplyResources(this.uxHasADueDate, "uxHasADueDate");
            this.uxHasADueDate.Checked = true;
            this.uxHasADueDate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxHasADueDate.Name = "uxHasADueDate";
            this.uxHasADueDate.UseVisualStyleBackColor = true;
            this.uxHasADueDate.CheckedChanged += new System.EventHandler(this.uxHasADueDate_CheckedChanged);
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
            this.uxDurationEditControl.Move += new System.EventHandler(this.uxDurationEditControl_Move);
            // 
            // DueDateEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxDurationEditControl);
            this.Controls.Add(this.uxHasADueDate);
            this.Name = "DueDateEditControl";
            this.ResumeLayout(false);
        }

        #endregion

        private Obnevio.UI.AutoSizingCheckBox uxHasADueDate;
        private Obnevio.Workflow.Activities.UI.DurationEditControl uxDurationEditControl;
    }
}
