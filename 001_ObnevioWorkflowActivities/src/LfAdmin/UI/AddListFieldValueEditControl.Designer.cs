namespace Obnevio.Workflow.Activities.LfAdmin.UI
{
    partial class AddListFieldValueEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddListFieldValueEditControl));
            this.uxValueLabel = new System.Windows.Forms.Label();
            this.uxFieldValues = new Obnevio.Workflow.Activities.Tracking.UI.EditTokenControl();
            this.uxListFieldLabel = new System.Windows.Forms.Label();
            this.uxFieldNameLink = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // uxValueLabel
            // 
            resources.ApplyResources(this.uxValueLabel, "uxValueLabel");
            this.uxValueLabel.AutoEllipsis = true;
            this.uxValueLabel.Name = "uxValueLabel";
            // 
            // uxFieldValues
            // 
            this.uxFieldValues.AllowReordering = false;
            resources.ApplyResources(this.uxFieldValues, "uxFieldValues");
            this.uxFieldValues.AutoSizeHeight = false;
            this.uxFieldValues.BackColor = System.Drawing.Color.Transparent;
            this.uxFieldValues.Name = "uxFieldValues";
            this.uxFieldValues.ReadOnly = false;
            this.uxFieldValues.ReadOnlyTextboxes = false;
            this.uxFieldValues.RightToLeftLayout = false;
            this.uxFieldValues.ShowTokenDialogButton = true;
            this.uxFieldValues.WrapEnterKeyNavigation = false;
            this.uxFieldValues.ItemAdded += new System.EventHandler(this.uxFieldValues_ItemAdded);
            this.uxFieldValues.ItemRemoved += new System.EventHandler(this.uxFieldValues_ItemRemoved);
            // 
            // uxListFieldLabel
            // 
            resources.ApplyResources(this.uxListFieldLabel, "uxListFieldLabel");
            this.uxListFieldLabel.AutoEllipsis = true;
            this.uxListFieldLabel.Name = "uxListFieldLabel";
            // 
            // uxFieldNameLink
            // 
            resources.ApplyResources(this.uxFieldNameLink, "uxFieldNameLink");
            this.uxFieldNameLink.AutoEllipsis = true;
            this.uxFieldNameLink.Name = "uxFieldNameLink";
            this.uxFieldNameLink.TabStop = true;
            this.uxFieldNameLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxFieldNameLink_LinkClicked);
            // 
            // AddListFieldValueEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFieldNameLink);
            this.Controls.Add(this.uxFieldValues);
            this.Controls.Add(this.uxValueLabel);
            this.Controls.Add(this.uxListFieldLabel);
            this.Name = "AddListFieldValueEditControl";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label uxValueLabel;
        private Obnevio.Workflow.Activities.Tracking.UI.EditTokenControl uxFieldValues;
        private System.Windows.Forms.Label uxListFieldLabel;
        private System.Windows.Forms.LinkLabel uxFieldNameLink;
    }
}
