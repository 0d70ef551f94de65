using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Forms.UI
{
    /// <summary>
    /// Design time control for editing the FormInitiator task value
    /// </summary>
    public partial class FormInitiatorEditControl : ActivityEditPanelControl
    {
        
        /// <summary>
        /// Creates a new instance of FormInitiatorEditControl.
        /// </summary>
        public FormInitiatorEditControl()
        {
            this.InitializeComponent();

            // Only LookupTrustee activities can be bound as the initiator.
            this.uxBinding.AllowedBindingTypes = new Type[] { typeof(LookupUser.Runtime.LookupTrustee) };
            this.uxBinding.ValueChanged += this.uxBinding_ValueChanged;
            this.uxBinding.HeightChanged += this.Binding_HeightChanged;
        }

        /// <summary>
        /// The process initiator options being edited
        /// </summary>
        protected SetProcessInitiatorOptions Options { get { return (SetProcessInitiatorOptions)this.Value; } }

        /// <summary>
        /// Refreshes the context of the activity that is bound to this property.
        /// </summary>
        public override void RefreshContext()
        {
            this.uxBinding.Context = this.ContextActivity;

            base.RefreshContext();
            this.RefreshUI();
        }

        /// <summary>
        /// Gets the height of this control
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            // Height is measured from the container's top down to the bottom of the binding
            // control, including its bottom margin.
            int containerHeight = this.uxBinding.Top;
            containerHeight += this.uxBinding.GetHeight(proposedWidth - this.uxBinding.Margin.Left);
            containerHeight += this.uxBinding.Margin.Bottom;

            int totalHeight = this.uxContainer.Top + containerHeight;

            return totalHeight;
        }

        /// <summary>
        /// Save the value of the activity bound to this property.
        /// </summary>
        protected override void OnSaveValue()
        {
            SetProcessInitiatorOptions options = new SetProcessInitiatorOptions();
            
            options.UseWorkflowAccount = this.uxUseWorkflow.Checked;

            Workflow.ComponentModel.ActivityBindingProxy trusteeNode = this.uxBinding.Binding;
            // A binding with no bound activity proxy is treated as no binding, and the control is
            // cleared to match.
            if (trusteeNode == null || trusteeNode.BoundActivityProxy == null)
            {
                this.uxBinding.Binding = null;
                options.TrusteeBinding = null;
            }
            else
            {
                options.TrusteeBinding = trusteeNode;
            }
            
            // Value is replaced only when the options differ, which avoids extra change
            // notifications because OnContextChanged also saves.
            if (!options.Equals(this.Options))
            {
                this.Value = options;
            }
        }

        /// <summary>
        /// Load the value of the activity bound to this property.
        /// </summary>
        protected override void OnLoadValue()
        {
            SetProcessInitiatorOptions options = this.Options;

            this.uxUseWorkflow.Checked = options.UseWorkflowAccount;
            // The two radio buttons are set as exact opposites, so exactly one of them is checked.
            this.uxUseBinding.Checked = !options.UseWorkflowAccount;

            this.uxBinding.Binding = options.TrusteeBinding;

            base.OnLoadValue();
        }

        /// <summary>
        /// Called when the context value has changed.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            this.RefreshContext();
            // Saving after a context change persists any binding that RefreshUI cleared because
            // its activity no longer resolves.
            this.Save();
        }

        /// <summary>
        /// When the read-only state changes, enable or disable the controls.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            this.uxUseWorkflow.Enabled = !this.ReadOnly;
            this.uxUseBinding.Enabled = !this.ReadOnly;
            this.uxBinding.ReadOnly = this.ReadOnly;

            base.OnReadOnlyChanged();
        }

        private void RefreshUI()
        {
            // The binding editor can be used only while the "use binding" option is selected.
            this.uxBinding.Enabled = this.uxUseBinding.Checked;
            if (this.uxBinding.Binding != null && this.uxBinding.Binding.BoundActivityProxy == null)
            {
                this.uxBinding.Binding = null;
            }

            this.Height = this.GetHeight(this.Width);
        }

        /// <summary>
        /// Both radio buttons share this handler, so one click runs it twice, once for the button
        /// cleared and once for the button checked.
        /// </summary>
        private void HandleCheckChanged(object sender, EventArgs e)
        {
            this.RefreshUI();
            this.Save();
        }
        private void Binding_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // The container grows to fit the binding control before the overall height is
            // calculated again.
            this.uxContainer.Height = this.uxBinding.Bottom;
            this.Height = this.GetHeight(this.Width);
        }
        private void uxBinding_ValueChanged(object sender, EventArgs e)
        {
            this.Save();
        }
    }
}
