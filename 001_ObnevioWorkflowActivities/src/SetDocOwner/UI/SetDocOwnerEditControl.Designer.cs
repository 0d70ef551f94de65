namespace Obnevio.Workflow.Activities.SetDocOwner.UI
{
    partial class SetDocOwnerEditControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetDocOwnerEditControl));
            this.uxBinding = new Obnevio.Workflow.UI.BindingControl();
            this.uxUseTrustee = new System.Windows.Forms.RadioButton();
            this.uxUseBinding = new System.Windows.Forms.RadioButton();
            this.uxUseInitiator = new System.Windows.Forms.RadioButton();
            this.uxSetOwner = new System.Windows.Forms.RadioButton();
            this.uxTrustee = new Obnevio.Workflow.UI.TrusteeTokenTextboxWithBrowserControl();
            this.uxClearOwner = new System.Windows.Forms.RadioButton();
            this.uxContainer = new System.Windows.Forms.Panel();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxBinding
            // 
            resources.ApplyResources(this.uxBinding, "uxBinding");
            this.uxBinding.AutoSizeHeight = true;
            this.uxBinding.HandleNullBindingAsStartingEntry = false;
            this.uxBinding.HelpTopic = null;
            this.uxBinding.MinimumControlWidth = 0;
            this.uxBinding.Name = "uxBinding";
            this.uxBinding.ReadOnly = false;
            this.uxBinding.ValueChanged += new System.EventHandler(this.BindingControl_ValueChanged);
            // 
            // uxUseTrustee
            // 
            resources.ApplyResources(this.uxUseTrustee, "uxUseTrustee");
            this.uxUseTrustee.AutoEllipsis = true;
            this.uxUseTrustee.Name = "uxUseTrustee";
            this.uxUseTrustee.UseVisualStyleBackColor = true;
            this.uxUseTrustee.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            this.uxUseTrustee.Move += new System.EventHandler(this.uxUseTrustee_Move);
            // 
            // uxUseBinding
            // 
            resources.ApplyResources(this.uxUseBinding, "uxUseBinding");
            this.uxUseBinding.AutoEllipsis = true;
            this.uxUseBinding.Name = "uxUseBinding";
            this.uxUseBinding.UseVisualStyleBackColor = true;
            this.uxUseBinding.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // uxUseInitiator
            // 
            resources.ApplyResources(this.uxUseInitiator, "uxUseInitiator");
            this.uxUseInitiator.AutoEllipsis = true;
            this.uxUseInitiator.Checked = true;
            this.uxUseInitiator.Name = "uxUseInitiator";
            this.uxUseInitiator.TabStop = true;
            this.uxUseInitiator.UseVisualStyleBackColor = true;
            this.uxUseInitiator.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // uxSetOwner
            // 
            resources.ApplyResources(this.uxSetOwner, "uxSetOwner");
            this.uxSetOwner.AutoEllipsis = true;
            this.uxSetOwner.Checked = true;
            this.uxSetOwner.Name = "uxSetOwner";
            this.uxSetOwner.TabStop = true;
            this.uxSetOwner.UseVisualStyleBackColor = true;
            this.uxSetOwner.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // uxTrustee
            // 
            resources.ApplyResources(this.uxTrustee, "uxTrustee");
            this.uxTrustee.Name = "uxTrustee";
            this.uxTrustee.ReadOnly = false;
            this.uxTrustee.RightToLeftLayout = false;
            this.uxTrustee.ShowTokenDialogItem = true;
            this.uxTrustee.TrusteeDialogInstructions = null;
            this.uxTrustee.TrusteeDialogSearchInstructions = null;
            this.uxTrustee.TrusteeDialogShowTypeColumn = true;
            this.uxTrustee.TrusteeDialogTitle = null;
            this.uxTrustee.Value = "";
            this.uxTrustee.Move += new System.EventHandler(this.uxTrustee_Move);
            // 
            // uxClearOwner
            // 
            resources.ApplyResources(this.uxClearOwner, "uxClearOwner");
            this.uxClearOwner.AutoEllipsis = true;
            this.uxClearOwner.Name = "uxClearOwner";
            this.uxClearOwner.UseVisualStyleBackColor = true;
            this.uxClearOwner.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            this.uxClearOwner.Move += new System.EventHandler(this.uxClearOwner_Move);
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.Controls.Add(this.uxTrustee);
            this.uxContainer.Controls.Add(this.uxUseInitiator);
            this.uxContainer.Controls.Add(this.uxUseBinding);
            this.uxContainer.Controls.Add(this.uxUseTrustee);
            this.uxContainer.Controls.Add(this.uxBinding);
            this.uxContainer.Name = "uxContainer";
            // 
            // SetDocOwnerEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxClearOwner);
            this.Controls.Add(this.uxSetOwner);
            this.Controls.Add(this.uxContainer);
            this.Name = "SetDocOwnerEditControl";
            this.uxContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Obnevio.Workflow.UI.BindingControl uxBinding;
        private System.Windows.Forms.RadioButton uxUseTrustee;
        private System.Windows.Forms.RadioButton uxUseBinding;
        private System.Windows.Forms.RadioButton uxUseInitiator;
        private System.Windows.Forms.RadioButton uxSetOwner;
        private System.Windows.Forms.RadioButton uxClearOwner;
        private Obnevio.Workflow.UI.TrusteeTokenTextboxWithBrowserControl uxTrustee;
        private System.Windows.Forms.Panel uxContainer;
    }
}
