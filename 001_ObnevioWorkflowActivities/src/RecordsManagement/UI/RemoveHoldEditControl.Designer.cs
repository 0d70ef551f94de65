namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    using System.ComponentModel;


    partial class RemoveHoldEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveHoldEditControl));
            this.uxRemoveByReasonButton = new System.Windows.Forms.RadioButton();
            this.uxRemoveAllHoldsButton = new System.Windows.Forms.RadioButton();
            this.uxTokenRemoveHoldByReason = new Obnevio.Workflow.Activities.RecordsManagement.UI.HoldReasonPicker();
            this.SuspendLayout();
            // 
            // uxRemoveByReasonButton
            // 

            resources.ApplyResources(this.uxRemoveByReasonButton, "uxRemoveByReasonButton");
            this.uxRemoveByReasonButton.Name = "uxRemoveByReasonButton";
            this.uxRemoveByReasonButton.TabStop = true;
            this.uxRemoveByReasonButton.UseVisualStyleBackColor = true;
            this.uxRemoveByReasonButton.CheckedChanged += new System.EventHandler(this.OnRemoveHoldByReasonChecked);
            // 
            // uxRemoveAllHoldsButton
            // 

            resources.ApplyResources(this.uxRemoveAllHoldsButton, "uxRemoveAllHoldsButton");
            this.uxRemoveAllHoldsButton.Name = "uxRemoveAllHoldsButton";
            this.uxRemoveAllHoldsButton.TabStop = true;
            this.uxRemoveAllHoldsButton.UseVisualStyleBackColor = true;
            this.uxRemoveAllHoldsButton.CheckedChanged += new System.EventHandler(this.OnRemoveAllHoldsChecked);
            // 
            // uxTokenRemoveHoldByReason
            // 

            resources.ApplyResources(this.uxTokenRemoveHoldByReason, "uxTokenRemoveHoldByReason");
            this.uxTokenRemoveHoldByReason.Name = "uxTokenRemoveHoldByReason";
            this.uxTokenRemoveHoldByReason.ValueChanged += new System.EventHandler(this.RemoveHoldByReason_ValueChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                                                       
            this.Controls.Add(this.uxTokenRemoveHoldByReason);
            this.Controls.Add(this.uxRemoveByReasonButton);
            this.Controls.Add(this.uxRemoveAllHoldsButton);
            this.Name = "RemoveHoldEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Obnevio.Workflow.Activities.RecordsManagement.UI.HoldReasonPicker uxTokenRemoveHoldByReason;
        private System.Windows.Forms.RadioButton uxRemoveAllHoldsButton;
        private System.Windows.Forms.RadioButton uxRemoveByReasonButton;
    }
}
