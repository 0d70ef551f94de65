/*
 * Edit-panel control that edits a bool Value with two radio buttons: true means complete the
 * workflow, and false means terminate it. Outside changes set the complete button from Value and
 * the terminate button to the opposite, with changingValue set so the event handlers do not write
 * back. Clicks on either button call SetValue, which stores whether the complete button is
 * checked.
 */
using System.Windows.Forms;
using Obnevio.Workflow.Activities.EndWorkflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.EditPanel;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.EndWorkflow.UI
{
    public class LfTerminateStatusControl : EditPanelControlBase
    {
        public LfTerminateStatusControl()
            : base()
        {
            this.InitializeComponent();

            //Suscribe to value changed event
            this.ValueChanged += HandleValueChanged;
        }


        bool changingValue;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton uxCompleteWorkflow;
        private System.Windows.Forms.RadioButton uxTerminateWorkflow;

        /// <summary>
        /// Gets a value indicating whether this instance of edit control is is read-only mode.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                if (base.ReadOnly != value)
                    base.ReadOnly = value;

                // The control is enabled exactly when it is not read-only.
                base.Enabled = !base.ReadOnly;
            }
        }

        private bool CompleteCurrent
        {
            // Value must hold a boxed bool; unboxing null or another type throws.
            get { return (bool)this.Value; }
        }

        private void HandleValueChanged(object sender, Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            changingValue = true;
            uxCompleteWorkflow.Checked = CompleteCurrent;
            // The terminate button is set to the opposite of the complete button, so exactly one
            // of the two is checked.
            uxTerminateWorkflow.Checked= !uxCompleteWorkflow.Checked;
            changingValue = false;
        }

        private void SetValue()
        {
            if (!changingValue)
            {
                // A single click can raise CheckedChanged on both buttons, and each call writes
                // the complete button's current state.
                this.Value =uxCompleteWorkflow.Checked;
            }
        }

        private void HandleCurrentWorkflowCheckedChanged(object sender, System.EventArgs e)
        {
            SetValue();
        }

        private void HandleTerminateWorkflowCheckedChanged(object sender, System.EventArgs e)
        {
            SetValue();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LfTerminateStatusControl));
            this.uxCompleteWorkflow = new System.Windows.Forms.RadioButton();
            this.uxTerminateWorkflow = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // uxCompleteWorkflow
            // 
            resources.ApplyResources(this.uxCompleteWorkflow, "uxCompleteWorkflow");
            this.uxCompleteWorkflow.AutoEllipsis = true;
            this.uxCompleteWorkflow.Name = "uxCompleteWorkflow";
            this.uxCompleteWorkflow.TabStop = true;
            this.uxCompleteWorkflow.UseVisualStyleBackColor = true;
            this.uxCompleteWorkflow.CheckedChanged += new System.EventHandler(this.HandleCurrentWorkflowCheckedChanged);
            // 
            // uxTerminateWorkflow
            // 
            resources.ApplyResources(this.uxTerminateWorkflow, "uxTerminateWorkflow");
            this.uxTerminateWorkflow.AutoEllipsis = true;
            this.uxTerminateWorkflow.Name = "uxTerminateWorkflow";
            this.uxTerminateWorkflow.TabStop = true;
            this.uxTerminateWorkflow.UseVisualStyleBackColor = true;
            this.uxTerminateWorkflow.CheckedChanged += new System.EventHandler(this.HandleTerminateWorkflowCheckedChanged);
            // 
            // LfTerminateStatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxTerminateWorkflow);
            this.Controls.Add(this.uxCompleteWorkflow);
            this.Name = "LfTerminateStatusControl";
            this.ResumeLayout(false);
        }

    }
}
