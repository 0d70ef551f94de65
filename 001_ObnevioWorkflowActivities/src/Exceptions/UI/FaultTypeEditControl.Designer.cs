namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    partial class FaultTypeEditControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultTypeEditControl));
            this.uxValue = new Obnevio.UI.LfTextBox();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxValue
            // 
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.ReadOnly = true;
            this.uxValue.UseInternalContextMenu = true;
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.HandleBrowseClicked);
            // 
            // FaultTypeEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxValue);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(200, 24);
            this.Name = "FaultTypeEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Obnevio.UI.LfTextBox uxValue;
        private System.Windows.Forms.Button uxBrowse;
    }
}
