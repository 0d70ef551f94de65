/*
 * Edits the options that set or clear a document's owner in the workflow designer. Load copies a
 * SetDocOwnerProxyOptions value into the radio buttons, binding control and trustee box. Each user
 * change to a radio, the text or the binding sets hasChanged and calls Save, which builds a fresh
 * options object and assigns it to Value. The loading flag keeps Save from acting while Load is
 * itself changing the controls. RefreshUI and the layout handlers enable the active inputs and
 * restack the controls whenever the binding control changes height.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using Obnevio;
using Obnevio.Workflow;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Routing;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using ComponentModel = System.ComponentModel;
using Proxies = Obnevio.Workflow.ComponentModel;
using System.ServiceModel.Security;

using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.LookupUser.Runtime;

namespace Obnevio.Workflow.Activities.SetDocOwner.UI
{
	public partial class SetDocOwnerEditControl : EditPanelControlBase, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        /// <summary>
        /// Set by user edits and cleared after a save or load; Save does nothing while it is false.
        /// </summary>
        private bool hasChanged;
        private bool loading;

        public SetDocOwnerEditControl() : base()
        {
            InitializeComponent();
            // Only bindings that produce a LookupTrustee can be chosen as the owner source.
            this.uxBinding.AllowedBindingTypes = new Type[] { typeof(LookupTrustee) };
            this.uxTrustee.TextBox.TextChanged += new EventHandler(HandleTextChanged);
            this.uxTrustee.RequestConnectionProfile += new EventHandler<Obnevio.RequestEventArgs<Obnevio.Connection.ConnectionProfile>>(HandleRequestConnectionProfile);
            this.uxBinding.HeightChanged += new EventHandler<ChangedEventArgs<int>>(Binding_HeightChanged);
        }
 
        #region IEditPanelControl Members

        public override void Save()
        {
            if (hasChanged && !loading)
            {
                SetDocOwnerProxyOptions options = new SetDocOwnerProxyOptions();

                options.ClearOwner = this.uxClearOwner.Checked;
                options.ToInitiator = this.uxUseInitiator.Checked;
                // A binding whose activity proxy is gone is cleared from the control and saved as
                // no source.
                if (uxBinding.Binding == null || uxBinding.Binding.BoundActivityProxy == null)
                {
                    uxBinding.Binding = null;
                    options.SourceActivity = null;
                }
                else
                {
                    options.SourceActivity = uxBinding.Binding;
                }

                options.ByName = this.uxUseTrustee.Checked;
                // The trustee text is saved even when another radio is selected, so Load puts it
                // back in the box later.
                options.Name = this.uxTrustee.TextBox.Text;

                Value = options;

                hasChanged = false;
            }
        }

        public override void Load()
        {
            loading = true;

            try
            {
                // Setting the controls here can raise their change handlers, which call Save; the
                // loading flag makes those calls do nothing.
                if (Value != null)
                {
                    SetDocOwnerProxyOptions curOptions = (SetDocOwnerProxyOptions)Value;

                    this.uxSetOwner.Checked = !curOptions.ClearOwner;

                    this.uxUseInitiator.Checked = curOptions.ToInitiator;

                    // The binding radio is checked when neither the name nor the initiator option
                    // is set; the three source radios share uxContainer, so WinForms keeps only
                    // one of them checked.
                    this.uxUseBinding.Checked = (!curOptions.ByName && !curOptions.ToInitiator);
                    this.uxBinding.Binding = curOptions.SourceActivity;
                        
                    this.uxUseTrustee.Checked = curOptions.ByName;
                    this.uxTrustee.TextBox.Text = curOptions.Name;

                    // uxSetOwner and uxClearOwner sit directly on the control and form their own
                    // radio group, separate from the three source radios.
                    this.uxClearOwner.Checked = curOptions.ClearOwner;
                }
                else
                {
                    // With no value the defaults are: set the owner, using the initiator option.
                    this.uxSetOwner.Checked = true;

                    this.uxUseInitiator.Checked = true;

                    this.uxUseBinding.Checked = false;
                    this.uxBinding.Binding = null;
                        
                    this.uxUseTrustee.Checked = false;
                    this.uxTrustee.TextBox.Text = String.Empty;

                    this.uxClearOwner.Checked = false;               
                }
            }
            finally
            {
                loading = false;
                // hasChanged is reset after the control events raised by Load, so the loaded value
                // is not written back as an edit.
                hasChanged = false;
                RefreshUI();
            }
        }

        public override void RefreshContext()
        {
            IActivityProxyEx proxy = Context == null ? null : Context.Instance as IActivityProxyEx;
            this.uxTrustee.SetProxyTokens(proxy, Obnevio.Workflow.TokenMetaTypes.AnyOutput);
            
            this.uxBinding.Context = proxy;

            base.RefreshContext();

            RefreshUI();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
            // Save runs after the context refresh so any pending edit is stored; with hasChanged
            // false it does nothing.
            Save();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxBinding.ReadOnly = ReadOnly;
            this.uxUseTrustee.Enabled = !ReadOnly;
            this.uxUseBinding.Enabled = !ReadOnly;
            this.uxTrustee.ReadOnly = ReadOnly;
            this.uxUseInitiator.Enabled = !ReadOnly;
            this.uxSetOwner.Enabled = !ReadOnly;
            this.uxClearOwner.Enabled = !ReadOnly;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            Load();
        }


        #endregion

        private void RefreshUI()
        {
            this.uxTrustee.Enabled = this.uxUseTrustee.Checked;
            this.uxBinding.Enabled = this.uxUseBinding.Checked;
            uxContainer.Enabled = this.uxSetOwner.Checked;

            // A binding whose bound activity proxy is null is dropped, so it is neither shown nor
            // saved.
            if ((uxBinding.Binding != null) && (uxBinding.Binding.BoundActivityProxy == null))
                uxBinding.Binding = null;
               
            this.Height = this.GetHeight(Width);
        }

        private void BindingControl_ValueChanged(object sender, EventArgs e)
        {
            hasChanged = true;
            Save();
        }

        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            RefreshUI();

            hasChanged = true;
            Save();
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            hasChanged = true;
            Save();
        }

        /// <summary>
        /// Height is summed from the top of uxBinding inside uxContainer downward. Example: binding
        /// top 30, binding height 40, every margin 3, uxUseTrustee 20 high, uxTrustee 25, container
        /// top 25, uxClearOwner 20: 30+40, +3+3+20 = 96, +3+3+25 = 127, then 25+127 = 152, +3+3+20
        /// = 178.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            int height = this.uxBinding.Top;
            height += this.uxBinding.GetHeight(proposedWidth - uxBinding.Margin.Left);
            height += uxBinding.Margin.Bottom + this.uxUseTrustee.Margin.Top + this.uxUseTrustee.Height;
            height += this.uxUseTrustee.Margin.Bottom + uxTrustee.Margin.Top + uxTrustee.Height;
            int heightTotal = this.uxContainer.Top + height;
            heightTotal += this.uxContainer.Margin.Bottom + this.uxClearOwner.Margin.Top + this.uxClearOwner.Height;

            return heightTotal;
        }
		
		private void HandleRequestConnectionProfile(object sender, Obnevio.RequestEventArgs<Obnevio.Connection.ConnectionProfile> e)
		{
			// Handled starts false, so the request goes unanswered when no profile is found or the
			// dialog is cancelled.
			e.Handled = false;
			ConnectionProfile profile = GetConnectionProfile();
			if (profile != null)
			{
				e.Value = profile;
				e.Handled = true;
			}
		}


		private ConnectionProfile GetConnectionProfile()
		{
			// An activity that carries its own connection profile is used directly, without asking
			// the user.
			if ((this.Context != null) && (this.Context.Instance is Obnevio.Workflow.ComponentModel.IConnectionProfile))
				return (this.Context.Instance as Obnevio.Workflow.ComponentModel.IConnectionProfile).ConnectionProfile;

			using (Obnevio.Workflow.UI.ChooseConnectionProfileDialog dialog = new Obnevio.Workflow.UI.ChooseConnectionProfileDialog())
			{
				if (DialogResult.OK == dialog.ShowDialogRtl(this))
					return dialog.SelectedConnectionProfile;
				else
					return null;
			}
		}

        /// <summary>
        /// Restacks the controls below the binding in order, since each position depends on the one
        /// above: trustee radio, trustee box, container height, clear-owner radio, then the
        /// control's own height.
        /// </summary>
        private void Binding_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            this.uxUseTrustee.Top = this.uxBinding.Bottom + this.uxBinding.Margin.Bottom + this.uxUseTrustee.Margin.Top;
            this.uxTrustee.Top = this.uxUseTrustee.Bottom + this.uxUseTrustee.Margin.Bottom + this.uxTrustee.Margin.Top;
            this.uxContainer.Height = this.uxTrustee.Bottom;
            this.uxClearOwner.Top = this.uxContainer.Bottom + this.uxContainer.Margin.Bottom + this.uxClearOwner.Margin.Top;
            this.Height = this.GetHeight(Width);
        }

        /// <summary>
        /// This handler and the two Move handlers below pin each control under its neighbour
        /// whenever it moves, using the same formulas as Binding_HeightChanged.
        /// </summary>
        private void uxUseTrustee_Move(object sender, EventArgs e)
        {
            this.uxUseTrustee.Top = this.uxBinding.Bottom + this.uxBinding.Margin.Bottom + this.uxUseTrustee.Margin.Top;
        }

        private void uxTrustee_Move(object sender, EventArgs e)
        {
            this.uxTrustee.Top = this.uxUseTrustee.Bottom + this.uxUseTrustee.Margin.Bottom + this.uxTrustee.Margin.Top;
        }

        private void uxClearOwner_Move(object sender, EventArgs e)
        {
            this.uxClearOwner.Top = this.uxContainer.Bottom + this.uxContainer.Margin.Bottom + this.uxClearOwner.Margin.Top;
        }
    }
}
