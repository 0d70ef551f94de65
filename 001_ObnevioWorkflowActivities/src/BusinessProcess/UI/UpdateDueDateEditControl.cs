/*
 * Edits DueDateOptions, which hold a flag for updating or removing the due date and a duration
 * from a nested DurationEditControl. The control also acts as that nested control's designer and
 * supplies its due-by and due-in labels. Context, refresh and read-only changes are passed down to
 * the nested control. A change to the radio choice or the duration calls Save, and OnSaveValue
 * sets Value only when the new options differ from the old.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.UI;
using Obnevio.ComponentModel;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    public partial class UpdateDueDateEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl, DurationEditControl.IDesigner, IHeightDependsOnWidth
    {
        public UpdateDueDateEditControl()
        {
            InitializeComponent();
            this.uxDurationEditControl.ValueChanged += uxDurationEditControl_ValueChanged;
            // Registers this control as the designer, whose IDesigner members below return the
            // label texts.
            this.uxDurationEditControl.SetDefaultDesigner(this);
        }

        #region Implemenation of IDesigner

        string DurationEditControl.IDesigner.DateInstructions
        {
            get { return Resources.DueByLabel; }
        }

        string DurationEditControl.IDesigner.TimeInstructions
        {
            get { return Resources.DueInLabel; }
        }

        #endregion

        public override void RefreshContext()
        {
            base.RefreshContext();
            uxDurationEditControl.RefreshContext();
        }

        public override void Refresh()
        {
            base.Refresh();
            uxDurationEditControl.Refresh();
        }

        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
            this.uxDurationEditControl.RefreshValue();
        }

        protected override void OnContextChanged()
        {
            // The nested control gets the new context before RefreshContext runs, because that
            // method also refreshes the nested control.
            uxDurationEditControl.Context = this.Context;
            base.OnContextChanged();
            RefreshContext();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxRemoveDueDate.Enabled = !ReadOnly;
            uxUpdateDueDate.Enabled = !ReadOnly;
            this.uxDurationEditControl.ReadOnly = this.ReadOnly;
        }

        protected override void OnLoadValue()
        {
            DueDateOptions options = (DueDateOptions)this.Value;
            uxDurationEditControl.Value = options.DueDate;
            // Only the update button has a CheckedChanged handler, so these assignments re-run
            // that handler whenever the checked state flips.
            uxRemoveDueDate.Checked = !options.Enabled;
            uxUpdateDueDate.Checked = options.Enabled;
        }

        protected override void OnSaveValue()
        {
            // get the data back out of the controls
            DueDateOptions options = new DueDateOptions();
            options.Enabled = uxUpdateDueDate.Checked;
            // The duration is stored even when the due date is removed, so it is still there if
            // updating is chosen again.
            options.DueDate = (Workflow.ComponentModel.DurationInformation)uxDurationEditControl.Value;

            DueDateOptions oldValue = (DueDateOptions)this.Value;
            // An unchanged result leaves Value alone, so a Save triggered during loading stores
            // nothing new.
            if (!oldValue.Equals(options))
                this.Value = options;
        }

        /// <summary>
        /// The radio pair toggles together, so this handler fires on every switch. The duration is
        /// editable only while updating, and the height is then set to the bottom of the duration
        /// control.
        /// </summary>
        void uxHasADueDate_CheckedChanged(object sender, EventArgs e)
        {
            uxDurationEditControl.Enabled = uxUpdateDueDate.Checked;
            Height = uxDurationEditControl.Bottom;
            this.Save();
        }

        void uxDurationEditControl_ValueChanged(object sender, Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            this.Save();
        }
    }
}
