namespace Obnevio.Workflow.Activities.Xml.UI
{
    partial class XmlNamespaceDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlNamespaceDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxInstructionsLabel = new System.Windows.Forms.Label();
            this.uxClearDefaultsCheckbox = new System.Windows.Forms.CheckBox();
            this.uxAutodetectLink = new Obnevio.UI.LfLinkLabel();
            this.uxNamespaces = new Obnevio.Workflow.Activities.Xml.UI.XmlNamespaceParametersControl();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxInstructionsLabel
            // 
            resources.ApplyResources(this.uxInstructionsLabel, "uxInstructionsLabel");
            this.uxInstructionsLabel.Name = "uxInstructionsLabel";
            // 
            // uxClearDefaultsCheckbox
            // 
            resources.ApplyResources(this.uxClearDefaultsCheckbox, "uxClearDefaultsCheckbox");
            this.uxClearDefaultsCheckbox.Name = "uxClearDefaultsCheckbox";
            this.uxClearDefaultsCheckbox.UseVisualStyleBackColor = true;
            // 
            // uxAutodetectLink
            // 
            resources.ApplyResources(this.uxAutodetectLink, "uxAutodetectLink");
            this.uxAutodetectLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxAutodetectLink.LookStupidLikeStandardLinkLabel = true;
            this.uxAutodetectLink.Name = "uxAutodetectLink";
            this.uxAutodetectLink.UseSystemPainting = true;
            this.uxAutodetectLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxAutodetectLink_LinkClicked);
            // 
            // uxNamespaces
            // 
            this.uxNamespaces.AllowReordering = true;
            resources.ApplyResources(this.uxNamespaces, "uxNamespaces");
            this.uxNamespaces.AutomaticallyAddNewRow = true;
            this.uxNamespaces.AutoSizeHeight = false;
            this.uxNamespaces.HasControlLeftMargin = true;
            this.uxNamespaces.HideMoveButtons = false;
            this.uxNamespaces.IsFrozen = false;
            this.uxNamespaces.ItemSpacing = 4;
            this.uxNamespaces.LeaveSpaceForHiddenDeleteButton = false;
            this.uxNamespaces.Name = "uxNamespaces";
            this.uxNamespaces.ReadOnly = false;
            this.uxNamespaces.RightToLeftLayout = false;
            this.uxNamespaces.WrapEnterKeyNavigation = false;
            this.uxNamespaces.ItemAddedEx += new System.EventHandler<Obnevio.UI.AddedItemEventArgs<Obnevio.Workflow.Activities.Xml.XmlNamespace>>(this.uxNamespaces_ItemAdded);
            // 
            // XmlNamespaceDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxAutodetectLink);
            this.Controls.Add(this.uxClearDefaultsCheckbox);
            this.Controls.Add(this.uxInstructionsLabel);
            this.Controls.Add(this.uxNamespaces);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.HelpButton = this.uxHelp;
            this.Name = "XmlNamespaceDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxHelp;
        private XmlNamespaceParametersControl uxNamespaces;
        private System.Windows.Forms.Label uxInstructionsLabel;
        private System.Windows.Forms.CheckBox uxClearDefaultsCheckbox;
        private Obnevio.UI.LfLinkLabel uxAutodetectLink;
    }
}
