using Obnevio.UI.EditPanel;
using System;

namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    /// <summary>
    /// The fault type edit control.
    /// </summary>
    public partial class FaultTypeEditControlEx : EditPanelControlBase
    {
        /// <summary>
        /// Indicates whether this control is loading.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Represents a fault type edit control.
        /// </summary>
        public FaultTypeEditControlEx()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The event handler for loading the fault type edit control.
        /// </summary>
        public override void Load()
        {
            // The flag stops Save from writing a value while the radio buttons are being set here,
            // since their CheckedChanged handlers call Save.
            this.isLoading = true;

            try
            {
                // This assumes Value is always a FaultTypeProperty; a null FaultType falls through
                // to the custom branch.
                var faultTypeProp = (FaultTypeProperty)this.Value;
                // A stored type matches whether it was saved as the assembly-qualified name or the
                // full name, since Save writes catch-all as the full name only.
                if (faultTypeProp.FaultType == typeof(Exception).AssemblyQualifiedName
                    || faultTypeProp.FaultType == typeof(Exception).FullName)
                {
                    this.uxCatchAll.Checked = true;
                    this.uxCustomType.Text = string.Empty;
                    this.uxCustomType.Tag = null;
                    return;
                }

                if (faultTypeProp.FaultType == typeof(Obnevio.Connection.LFSOException).AssemblyQualifiedName
                    || faultTypeProp.FaultType == typeof(Obnevio.Connection.LFSOException).FullName)
                {
                    this.uxCatchLFSO.Checked = true;
                    this.uxCustomType.Text = string.Empty;
                    this.uxCustomType.Tag = null;
                    return;
                }

                this.uxCatchCustom.Checked = true;
                this.uxCustomType.Tag = faultTypeProp.FaultType;
                this.uxCustomType.Text = faultTypeProp.FaultTypeDisplay;
            }
            finally
            {
                // The flag is cleared in finally so that an early return or an exception still
                // lets later Saves through.
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Edits the current property.
        /// </summary>
        public override void EditProperty()
        {
            base.EditProperty();
        }

        /// <summary>
        /// Edits the current value.
        /// </summary>
        public override void EditValue()
        {
            // While the custom choice has focus, Enter goes to the browse button so a type can be
            // picked instead of the focus moving on.
            if (this.uxCatchCustom.Focused || this.uxCustomType.Focused)
            {
                this.uxBrowse.Focus();
                return;
            }

            // otherwise, move to the next property.
            this.SelectNextProperty();
        }

        /// <summary>
        /// The event handler for saving the fault type edit control.
        /// </summary>
        public override void Save()
        {
            // While loading, no new value is built, but base.Save still runs.
            if (!this.isLoading)
            {
                FaultTypeProperty faultTypeProp = null;
                if (this.uxCatchAll.Checked)
                {
                    var tempType = typeof(Exception);
                    // Catch-all is stored as the full name and not the assembly-qualified name,
                    // and Load accepts both forms.
                    faultTypeProp = new FaultTypeProperty(tempType.FullName, tempType.FullName);
                }
                else if (this.uxCatchLFSO.Checked)
                {
                    var tempType = typeof(Obnevio.Connection.LFSOException);
                    faultTypeProp = new FaultTypeProperty(tempType.AssemblyQualifiedName, tempType.FullName);
                }
                else if (this.uxCatchCustom.Checked)
                {
                    var displayName = this.uxCustomType.Text;
                    // The text box is read-only, so the Tag set by Load or by browsing is the only
                    // source of the type name; it may be null when nothing has been chosen yet.
                    var faultType = this.uxCustomType.Tag as string;

                    faultTypeProp = new FaultTypeProperty(faultType, displayName);
                }

                // Value is assigned only on a real change, since setting it raises OnValueChanged,
                // which reloads the control.
                if (faultTypeProp != null && !faultTypeProp.Equals(this.Value as FaultTypeProperty))
                {
                    this.Value = faultTypeProp;
                }
            }

            base.Save();
        }

        /// <summary>
        /// Called when the read-only status changes.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxCatchAll.Enabled = !this.ReadOnly;
            this.uxCatchLFSO.Enabled = !this.ReadOnly;
            this.uxCatchCustom.Enabled = !this.ReadOnly;
        }

        /// <summary>
        /// Called when the property value changes.
        /// </summary>
        /// <param name="e">OnValueChanged EventArgs.</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // A reload on every value change keeps the radio buttons matching a value set from
            // outside this control.
            this.Load();
        }

        /// <summary>
        /// Event handler for the Catch Custom Radio Button check changed event.
        /// </summary>
        /// <param name="sender">A object.</param>
        /// <param name="e">An EventArgs object.</param>
        private void HandleCatchCustomCheckChanged(object sender, EventArgs e)
        {
            // Browse is enabled only while custom is selected, and Save runs on both check and
            // uncheck here; the other handlers save only when checked.
            this.uxBrowse.Enabled = this.uxCatchCustom.Checked;
            this.Save();
        }

        /// <summary>
        /// Event handler for the Catch LFSO Radio Button check changed event.
        /// </summary>
        /// <param name="sender">A object.</param>
        /// <param name="e">An EventArgs object.</param>
        private void HandleCatchLFSOCheckChanged(object sender, EventArgs e)
        {
            if (this.uxCatchLFSO.Checked)
            {
                this.Save();
            }
        }

        /// <summary>
        /// Event handler for the Catch All Radio Button check changed event.
        /// </summary>
        /// <param name="sender">A object.</param>
        /// <param name="e">An EventArgs object.</param>
        private void HandleCatchAllCheckChanged(object sender, EventArgs e)
        {
            if (this.uxCatchAll.Checked)
            {
                this.Save();
            }
        }

        /// <summary>
        /// Event handler for the Browse Button click event.
        /// </summary>
        /// <param name="sender">A object.</param>
        /// <param name="e">An EventArgs object.</param>
        private void HandleBrowseClicked(object sender, EventArgs e)
        {
            try
            {
                using (var browseFaultType = new FaultTypeBrowseDialog())
                {
                    browseFaultType.ReadOnly = this.ReadOnly;
                    browseFaultType.TypeName = this.uxCustomType.Tag as string;

                    if (browseFaultType.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The dialog's type name is kept even when the Type cannot be resolved,
                        // and the shown text is then left as it was.
                        this.uxCustomType.Tag = browseFaultType.TypeName;

                        if (browseFaultType.Type != null)
                        {
                            this.uxCustomType.Text = browseFaultType.Type.FullName;
                        }

                        this.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the browse dialog are shown to the user rather than passed up to
                // the caller.
                Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, null, this);
            }
        }
    }
}
