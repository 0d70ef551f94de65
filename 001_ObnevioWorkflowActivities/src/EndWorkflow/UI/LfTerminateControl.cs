/*
 * Edit-panel control that edits an EndWorkflowInformation value with two check boxes, one for the
 * current workflow and one for the parent. When Value changes from outside, HandleValueChanged
 * copies RunOnSelf and RunOnInvoker into the boxes while changingValue is set, so the
 * CheckedChanged events this causes do not write back. A click by the user goes through SetValue,
 * which builds a new EndWorkflowInformation from both boxes and assigns it to Value.
 */
using System.Windows.Forms;
using Obnevio.Workflow.Activities.EndWorkflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.EditPanel;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.EndWorkflow.UI
{
    public class LfTerminateControl : EditPanelControlBase
    {
        public LfTerminateControl()
            : base()
        {
            this.InitializeComponent();

            //Suscribe to value changed event
            this.ValueChanged += HandleValueChanged;
        }

        public LfTerminateControl(bool reverseValue)
            : this()
        {
            this.reverseValue = reverseValue;
        }

        bool reverseValue;
        bool changingValue;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox uxCurrentCheckBox;
        private System.Windows.Forms.CheckBox uxParentCheckBox;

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

                // The control is enabled exactly when it is not read-only, even when the value was
                // already set.
                base.Enabled = !base.ReadOnly;
            }
        }

        private EndWorkflowInformation EndWorkflowInfo
        {
            // Value must hold an EndWorkflowInformation; any other type makes the cast throw.
            get { return (EndWorkflowInformation)this.Value; }
        }

        private void HandleValueChanged(object sender, Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // The flag is set while the boxes are updated, so their CheckedChanged handlers skip
            // SetValue.
            changingValue = true;
            uxCurrentCheckBox.Checked = EndWorkflowInfo.RunOnSelf;
            uxParentCheckBox.Checked = EndWorkflowInfo.RunOnInvoker;
            changingValue = false;
        }

        private void SetValue()
        {
            if (!changingValue)
            {
                // A fresh object is assigned each time, built from both boxes together, so Value
                // never shares an instance with the proxy.
                EndWorkflowInformation endWorkflowInfo = new EndWorkflowInformation();
                endWorkflowInfo.RunOnSelf = uxCurrentCheckBox.Checked;
                endWorkflowInfo.RunOnInvoker= uxParentCheckBox.Checked;

                this.Value = endWorkflowInfo;
            }
        }

        private void HandleCheckBoxCheckedChanged(object sender, System.EventArgs e)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LfTerminateControl));
            this.uxCurrentCheckBox = new System.Windows.Forms.CheckBox();
            this.uxParentCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxCurrentCheckBox
            // 
            resources.ApplyResources(this.uxCurrentCheckBox, "uxCurrentCheckBox");
            this.uxCurrentCheckBox.AutoEllipsis = true;
            this.uxCurrentCheckBox.Name = "uxCurrentCheckBox";
            this.uxCurrentCheckBox.UseVisualStyleBackColor = true;
            this.uxCurrentCheckBox.CheckedChanged += new System.EventHandler(this.HandleCheckBoxCheckedChanged);
            // 
            // uxParentCheckBox
            // 
            resources.ApplyResources(this.uxParentCheckBox, "uxParentCheckBox");
            this.uxParentCheckBox.AutoEllipsis = true;
            this.uxParentCheckBox.Name = "uxParentCheckBox";
            this.uxParentCheckBox.UseVisualStyleBackColor = true;
            this.uxParentCheckBox.CheckedChanged += new System.EventHandler(this.HandleCheckBoxCheckedChanged);
            // 
            // LfTerminateControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.uxParentCheckBox);
            this.Controls.Add(this.uxCurrentCheckBox);
            this.Name = "LfTerminateControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

    }
}
