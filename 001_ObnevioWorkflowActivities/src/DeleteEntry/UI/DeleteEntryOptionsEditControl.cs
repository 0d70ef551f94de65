using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.DeleteEntry.UI
{
    public partial class DeleteEntryOptionsEditControl : EditPanelControlBase
    {
        #region Member Fields
        /// <summary>
        /// Set while Load writes the checkboxes, so the CheckedChanged handlers do not save
        /// half-loaded state back into Options.
        /// </summary>
        private bool isLoading;
        #endregion Member Fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of DeleteEntryOptionsEditControl.
        /// </summary>
        public DeleteEntryOptionsEditControl()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Public Members

        /// <summary>Gets or sets the DeleteEntryOptions.</summary>
        /// <value>The DeleteEntryOptions.</value>
        public DeleteEntryOptions Options
        {
            get
            {
                return (DeleteEntryOptions)this.Value;
            }
            set
            {
                this.Value = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>Edit the specified value.</summary>
        public override void EditProperty()
        {
            this.uxPurgeCheckbox.Focus();
        }

        /// <summary>
        /// Each call moves focus to the next checkbox: purge first, then empty-folder, then the
        /// next property in the panel.
        /// </summary>
        public override void EditValue()
        {
            if (this.uxPurgeCheckbox.Focused == false && this.uxEmptyFolderOnly.Focused == false)
            {
                this.uxPurgeCheckbox.Focus();
            }
            else if (this.uxEmptyFolderOnly.Focused == false)
            {
                this.uxEmptyFolderOnly.Focus();
            }
            else
            {
                this.SelectNextProperty();
            }
        }

        /// <summary>Loads the value of the control.</summary>
        public override void Load()
        {
            this.isLoading = true;
            // The finally block guarantees isLoading is cleared even if Load throws. Otherwise
            // every later Save would be ignored.
            try
            {
                this.uxPurgeCheckbox.Checked = this.Options.PurgeEntry;
                this.uxEmptyFolderOnly.Checked = this.Options.EmptyFoldersOnly;
            }
            finally
            {
                this.isLoading = false;
            }
        }


        /// <summary>Saves the value of the control.</summary>
        public override void Save()
        {
            if (!this.isLoading)
            {
                // A new instance is built each time instead of editing the current one. The
                // proxy's reference comparison then always sees a change, and the old value stays
                // intact for change notification.
                DeleteEntryOptions options = new DeleteEntryOptions();
                options.PurgeEntry = this.uxPurgeCheckbox.Checked;
                options.EmptyFoldersOnly = this.uxEmptyFolderOnly.Checked;
                
                //Assigns the value of the Options property and therefore calls Load. Prevents recursion by :
                // Not Calling save if Load is still engaged.
                this.Options = options;
            }
        }

        private void uxPurgeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxEmptyFolderOnly_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        #endregion

        #region Protected Method
        /// <summary>
        /// Refreshes the value of the control.
        /// </summary>
        public override void RefreshValue()
        {
            // Reloads the checkboxes before the base refresh, so the displayed state matches the
            // current value.
            this.Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Called when the <see cref="P:EditControlBase.Value"/> property has been changed.
        /// </summary>
        /// <param name="e">An <see cref="PropertyValueChangedEventArgs"/> object containing information about the event.</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Any external change to Value reloads the checkboxes. Load's guard stops this from
            // triggering another Save.
            this.Load();
        }

        /// <summary>
        /// Called when the <see cref="P:EditControlBase.ReadOnly"/> property has changed.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxPurgeCheckbox.Enabled = !ReadOnly;
            this.uxEmptyFolderOnly.Enabled = !ReadOnly;
        }
        #endregion
    }
}
