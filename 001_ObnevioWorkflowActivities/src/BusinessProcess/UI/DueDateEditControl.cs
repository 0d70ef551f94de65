/*
 * Edits a DueDateOptions value with a check box that turns the due date on or off and a duration
 * editor that holds the due date itself. OnLoadValue copies the stored value into both child
 * controls. A change in either child calls Save, whose OnSaveValue builds a new DueDateOptions and
 * writes it back only when it differs. Refresh, context and read-only changes are forwarded to the
 * duration editor, and the control's height follows GetHeight while the editor stays pinned just
 * below the check box.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.UI;
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    public partial class DueDateEditControl : Workflow.UI.ActivityEditPanelControl, DurationEditControl.IDesigner, IHeightDependsOnWidth
    {
        public DueDateEditControl()
        {
            InitializeComponent();
            this.uxHasADueDate.HeightChanged += new EventHandler<Obnevio.ChangedEventArgs<int>>(HasADueDate_HeightChanged);
            this.uxDurationEditControl.ValueChanged += new EventHandler<Obnevio.ComponentModel.PropertyValueChangedEventArgs>(uxDurationEditControl_ValueChanged);

            // Registers this control as the duration editor's designer, so the editor can take its
            // instruction texts from DateInstructions and TimeInstructions below.
            uxDurationEditControl.SetDefaultDesigner(this);
        }

        string DurationEditControl.IDesigner.DateInstructions
        {
            get
            {
                return Resources.DueByLabel;
            }
        }

        string DurationEditControl.IDesigner.TimeInstructions
        {
            get
            {
                return Resources.DueInLabel;
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            this.uxDurationEditControl.RefreshContext();
        }

        public override void Refresh()
        {
            base.Refresh();

            this.uxDurationEditControl.Refresh();
        }

        public override void RefreshValue()
        {
            // The stored value is loaded into the child controls before the base and the duration
            // editor refresh, so both refresh against the current value.
            this.Load();
            base.RefreshValue();

            this.uxDurationEditControl.RefreshValue();
        }

        public override int GetHeight(int proposedWidth)
        {
            // Example: a check box at Top 3 with height 17 gives 20 when unchecked; checked, with
            // bottom margin 3, editor top margin 3 and editor height 40, it gives 20 + 3 + 3 + 40
            // = 66.
            int height = this.uxHasADueDate.Top + this.uxHasADueDate.GetHeight(proposedWidth);

            if (this.uxHasADueDate.Checked)
            {
                height += this.uxHasADueDate.Margin.Bottom + this.uxDurationEditControl.Margin.Top + this.uxDurationEditControl.Height;
            }

            return height;
        }

        protected override void OnContextChanged()
        {
            // The editor gets the new context before the base handler and RefreshContext run, so
            // the refresh reaches it with the current context.
            this.uxDurationEditControl.Context = this.Context;
            base.OnContextChanged();
            this.RefreshContext();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxHasADueDate.Enabled = !this.ReadOnly;
            this.uxDurationEditControl.ReadOnly = this.ReadOnly;
        }

        protected override void OnLoadValue()
        {
            DueDateOptions options = (DueDateOptions)this.Value;

            this.uxDurationEditControl.Value = options.DueDate;
            this.uxHasADueDate.Checked = options.Enabled;
        }
        protected override void OnSaveValue()
        {
            DueDateOptions options = new DueDateOptions();
            options.Enabled = this.uxHasADueDate.Checked;
            options.DueDate = (ComponentModel.DurationInformation)this.uxDurationEditControl.Value;

            // The cast assumes Value already holds a non-null DueDateOptions; assigning only on a
            // difference avoids a change notification when nothing was edited.
            DueDateOptions current = (DueDateOptions)this.Value;

            if (!current.Equals(options))
            {
                this.Value = options;
            }
        }

        private void uxHasADueDate_CheckedChanged(object sender, EventArgs e)
        {
            this.uxDurationEditControl.Enabled = this.uxHasADueDate.Checked;
            this.uxDurationEditControl.Visible = this.uxHasADueDate.Checked;

            // Hiding the editor shrinks the control to just the check box, and the new check state
            // is saved at once.
            this.Height = GetHeight(this.Width);
            this.Save();
        }

        private void HasADueDate_HeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
        {
            this.uxDurationEditControl.Top = this.uxHasADueDate.Bottom + this.uxHasADueDate.Margin.Bottom + this.uxDurationEditControl.Margin.Top;
            this.Height = GetHeight(this.Width);
        }

        private void uxDurationEditControl_ValueChanged(object sender, Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            this.Save();
        }

        private void uxDurationEditControl_Move(object sender, EventArgs e)
        {
            // Any move of the editor is undone by pinning it back under the check box, with the
            // same offset HasADueDate_HeightChanged uses.
            this.uxDurationEditControl.Top = this.uxHasADueDate.Bottom + this.uxHasADueDate.Margin.Bottom + this.uxDurationEditControl.Margin.Top;
        }
    }
}
