namespace Obnevio.Workflow.Activities.DistributedProcessing.UI
{
    using Obnevio.Project;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the target document edit control.
    /// </summary>
    public class TargetDocumentsEditControl : ActivityEditPanelControl
    {
        private IContainer components = null;
        private ActivityBindingCollectionControl uxTargetDocuments;
        private CheckBox uxSubfolderCheckbox;

        /// <summary>
        /// Create a new instance of <see cref="TargetDocumentsEditControl"/>.
        /// </summary>
        public TargetDocumentsEditControl()
        {
            this.InitializeComponent();
            // The designer sets no limit (int.MaxValue), so this cap of 8 replaces it once the
            // control exists; the count in the warning text below must be kept equal to it.
            uxTargetDocuments.MaximumBindingsAllowed = 8;
            // The handler only shows a message; it leaves the CancelEventArgs untouched.
            uxTargetDocuments.MaximumBindingsReached += HandleMaximumBindingsReached;
        }

        // General comment about warning messages in UI: we use RtlMessageBox.Show instead of
        // MessageBox.Show to support both LTR and RTL OSs. Google RtlMessageBox for more
        // information
        private void HandleMaximumBindingsReached(object sender, CancelEventArgs e)
        {
            // The literal 8 has to match MaximumBindingsAllowed above, or the message will report
            // a limit the control does not apply.
            string message = string.Format(
                ActivityWarnings.TooManyEntries,
                8);
            RtlMessageBox.ShowError(this, message, BaseProject.Name);
        }

        /// <summary>
        /// Gets the data type of this control's value.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(TargetDocumentOptions); }
        }

        /// <summary>
        /// Loads the value to be edited.
        /// </summary>
        protected override void OnLoadValue()
        {
            // Value is assumed to be a TargetDocumentOptions, as ExpectedValueType declares; any
            // other type throws InvalidCastException here.
            TargetDocumentOptions options = (TargetDocumentOptions)this.Value;
            this.uxTargetDocuments.BindingCollection = options.Targets;
            this.uxSubfolderCheckbox.Checked = options.IncludeEntriesInSubFolders;
            // The controls are filled before the base call, so base handling sees the loaded
            // state.
            base.OnLoadValue();
        }

        /// <summary>
        /// Saves the loaded value and assigns to <see cref="Obnevio.Workflow.UI.ActivityEditPanelControl.Value"/> if
        /// different from the existing value.
        /// </summary>
        protected override void OnSaveValue()
        {
            // A fresh instance is built so the stored Value is never mutated in place; the binding
            // collection itself is shared with the control, not copied.
            TargetDocumentOptions options = new TargetDocumentOptions();
            options.Targets = this.uxTargetDocuments.BindingCollection;
            options.IncludeEntriesInSubFolders = this.uxSubfolderCheckbox.Checked;

            // Value is assigned only on a real change, so loading or refocusing does not mark the
            // activity as modified.
            if (!options.Equals(((TargetDocumentOptions)this.Value)))
            {
                this.Value = options;
            }
        }

        /// <summary>
        /// Switches to the editing mode.
        /// </summary>
        public override void EditProperty()
        {
            this.uxTargetDocuments.Focus();
        }

        /// <summary>
        /// Switches to the editing mode.
        /// </summary>
        public override void EditValue()
        {
            // The first call moves focus from the bindings list to the checkbox; a second call
            // leaves this control for the next property.
            if (this.uxTargetDocuments.ContainsFocus)
            {
                this.uxSubfolderCheckbox.Focus();
            }
            else
            {
                this.SelectNextProperty();
            }
        }

        /// <summary>
        /// Refreshes the value in the control.
        /// </summary>
        public override void RefreshValue()
        {
            base.RefreshValue();
            // Reloading after the base refresh pulls the current Value back into the controls.
            this.Load();
        }

        /// <summary>
        /// Refreshes the readonly state of the activity and edit panel.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxTargetDocuments.ReadOnly = this.ReadOnly;
            // The checkbox has no ReadOnly mode, so disabling it is the read-only equivalent.
            this.uxSubfolderCheckbox.Enabled = !this.ReadOnly;
        }

        /// <summary>
        /// Notifies the control that its context, such as <see cref="Obnevio.Workflow.UI.ActivityEditPanelControl.Context"/>,
        /// has changed, and refreshes the its properties.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.RefreshContext();
        }

        /// <summary>
        /// Refreshes the control's properties.
        /// </summary>
        public override void RefreshContext()
        {
            // A context whose Instance is not an IActivityProxyEx clears the bindings control's
            // context rather than throwing.
            IActivityProxyEx proxy = (this.Context != null) ? (this.Context.Instance as IActivityProxyEx) : null;
            this.uxTargetDocuments.Context = proxy;
            base.RefreshContext();
        }

        private void uxTargetDocuments_ValueChanged(object sender, EventArgs e)
        {
            // Every edit saves at once; OnSaveValue stops a save that changes nothing from
            // reaching Value.
            this.Save();
        }

        private void uxSubfolderCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Same immediate save as for the bindings list.
            this.Save();
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by
        /// the <see cref="System.Windows.Forms.Control" />.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged
        /// resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Literals must not be passed as localized parameters", Justification = "Control Context is DEBUG only!")]
        [SuppressMessage("Microsoft.Globalization", "CA1300:SpecifyMessageBoxOptions")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetDocumentsEditControl));
            this.uxTargetDocuments = new Obnevio.Workflow.UI.ActivityBindingCollectionControl();
            this.uxSubfolderCheckbox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxTargetDocuments
            // 
            resources.ApplyResources(this.uxTargetDocuments, "uxTargetDocuments");
            this.uxTargetDocuments.Context = null;
            this.uxTargetDocuments.MaximumBindingsAllowed = int.MaxValue;
            this.uxTargetDocuments.Name = "uxTargetDocuments";
            this.uxTargetDocuments.ReadOnly = false;
            this.uxTargetDocuments.RightToLeftLayout = false;
            this.uxTargetDocuments.ValueChanged += new System.EventHandler(this.uxTargetDocuments_ValueChanged);
            // 
            // uxSubfolderCheckbox
            // 
            resources.ApplyResources(this.uxSubfolderCheckbox, "uxSubfolderCheckbox");
            this.uxSubfolderCheckbox.AutoEllipsis = true;
            this.uxSubfolderCheckbox.Name = "uxSubfolderCheckbox";
            this.uxSubfolderCheckbox.UseVisualStyleBackColor = true;
            this.uxSubfolderCheckbox.CheckedChanged += new System.EventHandler(this.uxSubfolderCheckbox_CheckedChanged);
            // 
            // TargetDocumentsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxSubfolderCheckbox);
            this.Controls.Add(this.uxTargetDocuments);
            this.Name = "TargetDocumentsEditControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
