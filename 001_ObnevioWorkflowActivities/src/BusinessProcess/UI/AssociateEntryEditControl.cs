/*
 * Edits the associated-entries part of an entity update step: a list of entry bindings and three
 * radio buttons for how they combine with the entries already held. Load copies the options into
 * the controls under a loading flag, so the change events it triggers do not save. Save clones the
 * current options, writes the controls into the clone and sets it as the value only when it
 * differs. A change of value runs OnValueChanged, which reloads the controls.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edits which entries an associate step attaches to the business process and how: appended to, replacing or
    /// removed from the entries it holds.
    /// </summary>
    public class AssociateEntryEditControl : EditPanelControlBase
    {
        private readonly RadioButton uxAppend = new RadioButton { Text = Resources.AssociateEntry_AppendEntries, AutoSize = true, Dock = DockStyle.Top };
        private readonly RadioButton uxReplace = new RadioButton { Text = Resources.AssociateEntry_ReplaceEntries, AutoSize = true, Dock = DockStyle.Top };
        private readonly RadioButton uxRemove = new RadioButton { Text = Resources.AssociateEntry_RemoveEntries, AutoSize = true, Dock = DockStyle.Top };
        private readonly ActivityBindingCollectionControl uxEntries = new ActivityBindingCollectionControl { Dock = DockStyle.Top };
        /// <summary>
        /// True only while Load runs; Save returns at once while it is set.
        /// </summary>
        private bool loading;

        public AssociateEntryEditControl()
        {
            // Top docking stacks in reverse of the add order: Append shows on top, then Replace
            // and Remove, with the entries list below.
            this.Controls.AddRange(new Control[] { this.uxEntries, this.uxRemove, this.uxReplace, this.uxAppend });
            foreach (RadioButton method in new[] { this.uxAppend, this.uxReplace, this.uxRemove })
                method.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) Save(); };
            this.uxEntries.ValueChanged += (s, e) => Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(UpdateEntityProxyOptions); }
        }

        public override void Load()
        {
            this.loading = true;
            try
            {
                UpdateEntityProxyOptions options = Value as UpdateEntityProxyOptions;
                this.uxEntries.BindingCollection = options == null ? null : options.AssociatedEntries;
                // Without options, Append is shown as the method.
                UpdateEntityOptionsBase.AssociateMethod method = options == null ? UpdateEntityOptionsBase.AssociateMethod.Append : options.AssociateEntriesMethod;
                this.uxAppend.Checked = method == UpdateEntityOptionsBase.AssociateMethod.Append;
                this.uxReplace.Checked = method == UpdateEntityOptionsBase.AssociateMethod.Replace;
                this.uxRemove.Checked = method == UpdateEntityOptionsBase.AssociateMethod.Remove;
            }
            finally
            {
                this.loading = false;
            }
        }

        /// <summary>A changed copy of the options becomes the value; the others stay as they were.</summary>
        public override void Save()
        {
            UpdateEntityProxyOptions old = Value as UpdateEntityProxyOptions;
            // Changes made while loading, or with no options to copy, are dropped.
            if (this.loading || old == null)
                return;
            // The clone keeps the options' other settings, and the old object is left unchanged
            // for the comparison below.
            UpdateEntityProxyOptions options = old.Clone();
            options.AssociatedEntries = this.uxEntries.BindingCollection;
            // Remove is checked first, then Replace; Append is taken when neither is checked.
            options.AssociateEntriesMethod = this.uxRemove.Checked ? UpdateEntityOptionsBase.AssociateMethod.Remove
                : this.uxReplace.Checked ? UpdateEntityOptionsBase.AssociateMethod.Replace : UpdateEntityOptionsBase.AssociateMethod.Append;
            // An unchanged copy is not set, which avoids a value change and the reload it would
            // cause.
            if (!options.Equals(old))
                Value = options;
        }

        public override int GetHeight(int proposedWidth)
        {
            // The height is the sum of the four stacked controls, whatever the proposed width.
            return this.uxAppend.Height + this.uxReplace.Height + this.uxRemove.Height + this.uxEntries.Height;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxAppend.Enabled = this.uxReplace.Enabled = this.uxRemove.Enabled = !ReadOnly;
            this.uxEntries.ReadOnly = ReadOnly;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // The entries list gets the edited step as its binding context, or null when the
            // context's instance is not an activity proxy.
            this.uxEntries.Context = Context == null ? null : Context.Instance as IActivityProxyEx;
        }
    }
}
