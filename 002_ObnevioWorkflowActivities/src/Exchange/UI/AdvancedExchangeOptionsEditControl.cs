/*
 * Two WinForms edit panels for Exchange activity options: one chooses an AssignMethod
 * (SaveToFolder or Impersonation), the other a DeleteMethod (hard delete, soft delete or move to
 * deleted items). Each casts the base class's Value to its options type in OnLoadValue to check
 * the matching radio. In OnSaveValue each clones those options, sets the method from the radios
 * and assigns the clone back to Value. Every radio's CheckedChanged handler calls Save, so a click
 * is written back at once. ReadOnly toggles Enabled on the inputs, and the first panel also stacks
 * its auto-sizing radios and reports its own height.
 */
using System;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class AdvancedExchangeOptionsEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
    {
        private System.ComponentModel.IContainer components;
        private Label uxAssignToLabel;
        private Obnevio.UI.AutoSizingRadioButton uxSaveToFolderRadio;
        private Obnevio.UI.AutoSizingRadioButton uxImpersonationRadio;

        public AdvancedExchangeOptionsEditControl()
        {
            InitializeComponent();
        }

        protected override void OnLoadValue()
        {
            base.OnLoadValue();
            // The cast fails at runtime if Value holds anything other than an AdvancedOptions.
            AdvancedOptions value = (AdvancedOptions)this.Value;
            // Each radio is set from the value; any AssignToMethod other than SaveToFolder leaves
            // the save-to-folder radio unchecked.
            uxSaveToFolderRadio.Checked = value.AssignToMethod == AssignMethod.SaveToFolder;
            uxImpersonationRadio.Checked = value.AssignToMethod == AssignMethod.Impersonation;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxImpersonationRadio.Enabled = !this.ReadOnly;
            uxSaveToFolderRadio.Enabled = !this.ReadOnly;
        }

        protected override void OnSaveValue()
        {
            base.OnSaveValue();
            // The edit is made on a clone, not on the object read from Value, and the result is
            // stored only through the Value setter.
            AdvancedOptions value = ((AdvancedOptions)this.Value).Clone();
            // The result has only two outcomes: whenever the save-to-folder radio is unchecked,
            // Impersonation is stored.
            value.AssignToMethod = uxSaveToFolderRadio.Checked ? AssignMethod.SaveToFolder : AssignMethod.Impersonation;
            this.Value = value;
        }

        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
        }

        private void HandleAssignToMethodRadioCheckedChanged(object sender, EventArgs e)
        {
            // In one container WinForms unchecks the previous radio automatically, so both radios
            // raise CheckedChanged and a single click can call Save twice.
            this.Save();
        }

        public override int GetHeight(int proposedWidth)
        {
            // For example, with Top 10, a first radio 20 high with bottom margin 3, and a second
            // radio 20 high with top and bottom margins of 3 each, the height is 10 + 23 + 26 =
            // 59.
            int height = uxSaveToFolderRadio.Top;
            height += uxSaveToFolderRadio.GetHeight(proposedWidth) + uxSaveToFolderRadio.Margin.Bottom;
            height += uxImpersonationRadio.GetHeight(proposedWidth) + uxImpersonationRadio.Margin.Vertical;
            return height;
        }

        private void HandleRadioButtonsResize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            // The impersonation radio is placed just below the save radio's bottom margin, with
            // the save radio's wrapped height measured at the panel's current width.
            uxImpersonationRadio.Top = uxSaveToFolderRadio.Top +
                                       uxSaveToFolderRadio.GetHeight(this.Width) + uxSaveToFolderRadio.Margin.Bottom;
            // The panel is resized with the same width, so its height follows the new position.
            this.Height = GetHeight(this.Width);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedExchangeOptionsEditControl));
            this.uxAssignToLabel = new Label();
            this.uxSaveToFolderRadio = new Obnevio.UI.AutoSizingRadioButton();
            this.uxImpersonationRadio = new Obnevio.UI.AutoSizingRadioButton();
            this.SuspendLayout();
            // 
            // uxAssignToLabel
            // 
            resources.ApplyResources(this.uxAssignToLabel, "uxAssignToLabel");
            this.uxAssignToLabel.Name = "uxAssignToLabel";
            // 
            // uxSaveToFolderRadio
            // 
            resources.ApplyResources(this.uxSaveToFolderRadio, "uxSaveToFolderRadio");
            this.uxSaveToFolderRadio.Checked = true;
            this.uxSaveToFolderRadio.Name = "uxSaveToFolderRadio";
            this.uxSaveToFolderRadio.TabStop = true;
            this.uxSaveToFolderRadio.UseVisualStyleBackColor = true;
            this.uxSaveToFolderRadio.CheckedChanged += new EventHandler(this.HandleAssignToMethodRadioCheckedChanged);
            this.uxSaveToFolderRadio.Resize += new EventHandler(this.HandleRadioButtonsResize);
            // 
            // uxImpersonationRadio
            // 
            resources.ApplyResources(this.uxImpersonationRadio, "uxImpersonationRadio");
            this.uxImpersonationRadio.Name = "uxImpersonationRadio";
            this.uxImpersonationRadio.UseVisualStyleBackColor = true;
            this.uxImpersonationRadio.CheckedChanged += new EventHandler(this.HandleAssignToMethodRadioCheckedChanged);
            this.uxImpersonationRadio.Resize += new EventHandler(this.HandleRadioButtonsResize);
            // 
            // AdvancedExchangeOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxImpersonationRadio);
            this.Controls.Add(this.uxAssignToLabel);
            this.Controls.Add(this.uxSaveToFolderRadio);
            this.Name = "AdvancedExchangeOptionsEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class AdvancedExchangeDeleteOptionsEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
    {
        private System.ComponentModel.IContainer components;
        private Label uxDeleteMethodLabel;
        private RadioButton uxHardDeleteRadio;
        private RadioButton uxSoftDeleteRadio;
        private RadioButton uxMoveToDeletedItemsRadio;

        public AdvancedExchangeDeleteOptionsEditControl()
        {
            InitializeComponent();
        }

        protected override void OnLoadValue()
        {
            base.OnLoadValue();
            AdvancedDeleteOptions value = (AdvancedDeleteOptions)this.Value;
            // A DeleteMethod other than these three leaves every radio unchecked.
            this.uxHardDeleteRadio.Checked = value.DeleteMethod == DeleteMethod.HardDelete;
            this.uxSoftDeleteRadio.Checked = value.DeleteMethod == DeleteMethod.SoftDelete;
            this.uxMoveToDeletedItemsRadio.Checked = value.DeleteMethod == DeleteMethod.MoveToDeletedItems;
        }
        
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxDeleteMethodLabel.Enabled = !this.ReadOnly;
            this.uxHardDeleteRadio.Enabled = !this.ReadOnly;
            this.uxSoftDeleteRadio.Enabled = !this.ReadOnly;
            this.uxMoveToDeletedItemsRadio.Enabled = !this.ReadOnly;
        }

        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
        }
        protected override void OnSaveValue()
        {
            base.OnSaveValue();
            AdvancedDeleteOptions value = ((AdvancedDeleteOptions)this.Value).Clone();
            // Hard delete takes precedence, then soft delete; if neither is checked, including
            // when none are, MoveToDeletedItems is stored.
            value.DeleteMethod = uxHardDeleteRadio.Checked ? DeleteMethod.HardDelete : uxSoftDeleteRadio.Checked ? DeleteMethod.SoftDelete : DeleteMethod.MoveToDeletedItems;
            this.Value = value;
        }

        /// <summary>
        /// This one handler is shared by all three delete radios and saves on every change.
        /// </summary>
        private void HandleAssignToMethodRadioCheckedChanged(object sender, EventArgs e)
        {
            this.Save();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedExchangeDeleteOptionsEditControl));
            this.uxDeleteMethodLabel = new Label();
            this.uxHardDeleteRadio = new RadioButton();
            this.uxSoftDeleteRadio = new RadioButton();
            this.uxMoveToDeletedItemsRadio = new RadioButton();
            this.SuspendLayout();
            // 
            // uxDeleteMethodLabel
            // 
            resources.ApplyResources(this.uxDeleteMethodLabel, "uxDeleteMethodLabel");
            this.uxDeleteMethodLabel.Name = "uxDeleteMethodLabel";
            // 
            // uxHardDeleteRadio
            // 
            resources.ApplyResources(this.uxHardDeleteRadio, "uxHardDeleteRadio");
            this.uxHardDeleteRadio.Checked = true;
            this.uxHardDeleteRadio.Name = "uxHardDeleteRadio";
            this.uxHardDeleteRadio.TabStop = true;
            this.uxHardDeleteRadio.UseVisualStyleBackColor = true;
            this.uxHardDeleteRadio.CheckedChanged += new EventHandler(this.HandleAssignToMethodRadioCheckedChanged);
            // 
            // uxSoftDeleteRadio
            // 
            resources.ApplyResources(this.uxSoftDeleteRadio, "uxSoftDeleteRadio");
            this.uxSoftDeleteRadio.Name = "uxSoftDeleteRadio";
            this.uxSoftDeleteRadio.UseVisualStyleBackColor = true;
            this.uxSoftDeleteRadio.CheckedChanged += new EventHandler(this.HandleAssignToMethodRadioCheckedChanged);
            // 
            // uxMoveToDeletedItemsRadio
            // 
            resources.ApplyResources(this.uxMoveToDeletedItemsRadio, "uxMoveToDeletedItemsRadio");
            this.uxMoveToDeletedItemsRadio.Name = "uxMoveToDeletedItemsRadio";
            this.uxMoveToDeletedItemsRadio.UseVisualStyleBackColor = true;
            this.uxMoveToDeletedItemsRadio.CheckedChanged += new EventHandler(this.HandleAssignToMethodRadioCheckedChanged);
            // 
            // AdvancedExchangeDeleteOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxMoveToDeletedItemsRadio);
            this.Controls.Add(this.uxSoftDeleteRadio);
            this.Controls.Add(this.uxHardDeleteRadio);
            this.Controls.Add(this.uxDeleteMethodLabel);
            this.Name = "AdvancedExchangeDeleteOptionsEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
