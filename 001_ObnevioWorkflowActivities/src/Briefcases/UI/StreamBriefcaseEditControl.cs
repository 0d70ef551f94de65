/*
 * Edits an EntryExportCollection value in a property panel: a binding list of entries, capped at
 * eight, and a set of export flags changed through the advanced settings dialog. Load copies the
 * current Value into the controls, and Save builds a new collection from them and assigns Value
 * only when it differs. Changes to the list and confirmed dialog results both go through Save, and
 * the isLoading flag stops Save from acting while Load is filling the controls.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    /// <summary>
    /// Edit control for editing EntryExportCollection
    /// </summary>
    partial class StreamBriefcaseEditControl: EditPanelControlBase
    {
        /// <summary>
        /// True only while Load runs; assigning Entries there may raise the list's ValueChanged
        /// event, which calls Save.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Working copy of the export flags; Load takes it from the value and an accepted dialog
        /// replaces it.
        /// </summary>
        private EntryExportOptions flags = new EntryExportOptions();

        public StreamBriefcaseEditControl()
        {
            this.InitializeComponent();
            uxAdvanced.TabStop = true;


            // Set after InitializeComponent, so this limit of 8 replaces the designer's
            // int.MaxValue; the message in HandleMaximumBindingsReached uses the same number.
            uxEntries.MaximumBindingsAllowed = 8;
            uxEntries.MaximumBindingsReached += new System.ComponentModel.CancelEventHandler(this.HandleMaximumBindingsReached);
        }

        private void HandleMaximumBindingsReached(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RtlMessageBox.ShowError(this, string.Format(ActivityWarnings.TooManyEntries, 8), Obnevio.Project.BaseProject.Name);
        }

        private ActivityBindingProxyCollection Entries
        {
            get
            {
                return this.uxEntries.BindingCollection;
            }
            set
            {
                this.uxEntries.BindingCollection = value;
            }
        }

        /// <summary>
        /// Displays the selected fields for the current activity.
        /// </summary>
        public override void Load()
        {
            this.isLoading = true;

            EntryExportCollection entries = (EntryExportCollection)this.Value;
            this.Entries = entries.Entries;
            this.flags = entries.Options;

            this.isLoading = false;
        }

        public override void Save()
        {
            if (!this.isLoading)
            {
                EntryExportCollection options = new EntryExportCollection();
                options.Entries.AddRange(this.Entries);
                options.Options = this.flags;

                EntryExportCollection originalFields = this.Value as EntryExportCollection;
                // Value is assigned only when Equals reports a difference, so an identical
                // collection raises no value change.
                if (!options.Equals(originalFields))
                {
                    Value = options;
                }
            }
        }

        public override void RefreshValue()
        {
            this.uxEntries.RefreshValue();
            base.RefreshValue();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            this.uxAdvanced.TabStop = true;
            // The entry list gets the context instance only when it is an IActivityProxyEx;
            // otherwise, and when there is no context, it gets null.
            this.uxEntries.Context = this.Context != null ? this.Context.Instance as IActivityProxyEx : null;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxEntries.ReadOnly = this.ReadOnly;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }


        private void HandleEntriesValueChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void HandleAdvancedLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (AdvancedBriefcaseSettingsDialog dlg = new AdvancedBriefcaseSettingsDialog(this.flags, ReadOnly))
                {
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // The dialog also opens in read-only mode, but its flags are taken only
                        // when the control is editable.
                        if (!this.ReadOnly)
                        {
                            this.flags = dlg.Flags;
                            this.Save();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while showing the dialog or saving is reported in a short error
                // dialog instead of being passed on.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }



    }
}
