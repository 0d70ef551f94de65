/*
 * A Windows Forms edit-panel control lets a workflow property use either the starting entry or a
 * binding to another activity's entry-typed property. The Value setter reads the current binding
 * from the context's IActivityProxyEx and sets the radio buttons and labels from it. Radio changes
 * and the binding dialog write choices back through UpdateBinding, which the loading flag silences
 * while Value is being applied. Height follows the label container, so the control's height
 * changes with its width. The Context setter moves the display-name-changed subscription from the
 * old workflow to the new one.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
	public class EntryListEditControl : EditPanelControlBase, IHeightDependsOnWidth 
	{
		/// <summary>
		/// True only while the Value setter runs, so radio changes it makes are not written back to
		/// the proxy.
		/// </summary>
		private bool loading;
		/// <summary>
		/// Cached from the context instance when it is ISchedulable; while true, the starting entry
		/// option stays disabled.
		/// </summary>
		private bool schedulable;

		private System.ComponentModel.IContainer components;
		private RadioButton uxStartingEntry;
		private Obnevio.UI.AutoSizingLabel uxEntry;
		private Obnevio.UI.AutoSizingLabel uxActivity;
		private Label uxActivityLabel;
		private Label uxEntryLabel;
		private Obnevio.UI.FlowPanelWithLabels uxOtherEntryContainer;
		private Obnevio.UI.LfLinkLabel uxEditBinding;
		private RadioButton uxBinding;

		public EntryListEditControl()
			: this(Resources.StartingEntryDisplayName)
		{
		}

		/// <summary>
		/// Current binding, returned by the Value getter; the binding dialog replaces it with a new
		/// object rather than editing it.
		/// </summary>
		private ActivityBindingProxy binding = new ActivityBindingProxy();

		public EntryListEditControl(string startingEntryText)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			uxActivity.Text = Resources.NoActivitySelected;
			uxEntry.Text = Resources.NoPropertySelected;
			uxStartingEntry.Text = startingEntryText;
			// The whole control's height tracks the container that holds the activity and entry
			// labels.
			uxOtherEntryContainer.HeightChanged += HandleOtherEntryContainerHeightChanged;
			uxEntry.LocationChanged += this.uxEntry_LocationChanged;
		}

		/// <summary>
		/// Gets or sets the context in which the control is being used.
		/// </summary>
		public override ITypeDescriptorContext Context
		{
			get
			{
				return base.Context;
			}
			set
			{
				// Subscriptions move only when the context really changes, and the old workflow is
				// unsubscribed first so the handler is not left attached to it.
				if (base.Context != value)
				{
					if (base.Context != null)
					{
						IWorkflow workflow = (IWorkflow)base.Context.GetService(typeof(IWorkflow));
						if (workflow != null)
						{
							workflow.ActivityDisplayNameChanged -= Workflow_ActivityDisplayNameChanged;
						}
					}

					base.Context = value;

					// If the new instance is not ISchedulable, the previous schedulable value is
					// kept.
					if (base.Context != null && base.Context.Instance is ISchedulable)
					{
						ISchedulable schedulable = (ISchedulable)base.Context.Instance;
						this.schedulable = schedulable.IsSchedulable;
					}

					if (base.Context != null)
					{
						IWorkflow workflow = (IWorkflow)base.Context.GetService(typeof(IWorkflow));
						if (workflow != null)
						{
							workflow.ActivityDisplayNameChanged += Workflow_ActivityDisplayNameChanged;
						}
					}
				}
				// Runs on every assignment, even an unchanged context, so the current ReadOnly
				// state is applied.
				uxStartingEntry.Enabled = !(schedulable) && !ReadOnly; 
			}

		}

		/// <summary>
		/// Acts on the focused child; the binding radio opens the dialog only when it is checked,
		/// and each branch then moves to the next property.
		/// </summary>
		public override void EditValue()
		{
			if (uxStartingEntry.Focused)
			{
				base.SelectNextProperty();
			}
			else if (uxBinding.Focused)
			{
				if (uxBinding.Checked)
				{
					EditBinding();
				}
				base.SelectNextProperty();
			}
			else if (uxEditBinding.Focused)
			{
				EditBinding();
				base.SelectNextProperty();
			}
		}

		public override void EditProperty()
		{
			if (uxStartingEntry.Checked)
			{
				uxStartingEntry.Focus();
			}
			else
			{
				uxBinding.Focus();
			}
		}

		/// <summary>
		/// Container top plus its height at the proposed width minus its left margin; for example,
		/// Top 40, width 300 and margin 3 give 40 + GetHeight(297).
		/// </summary>
		public override int GetHeight(int proposedWidth)
		{
			return uxOtherEntryContainer.Top 
					+ uxOtherEntryContainer.GetHeight(proposedWidth - uxOtherEntryContainer.Margin.Left);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object Value
		{
			get
			{
				return binding;
			}
			set
			{
				// Set before any radio change so HandleCheckChanged's call to UpdateBinding
				// returns without writing.
				loading = true;
				base.Value = null;

				// With no proxy, the radios are left untouched and only the label enabling is
				// refreshed.
				IActivityProxyEx proxy = Context != null ? Context.Instance as IActivityProxyEx : null;
				if (proxy != null)
				{
					if (proxy.IsBound(Context.PropertyDescriptor.Name))
					{
						binding = proxy.GetBinding(Context.PropertyDescriptor.Name);
						// GetDisplayName reads the stored binding, so the binding must be assigned
						// before this call.
						string displayName = GetDisplayName(proxy, binding.BoundProperty);

						uxBinding.Checked = true;
						uxActivity.Text = string.IsNullOrEmpty(binding.BoundActivity) ?
							Resources.EntryListEditControl_NoActivitySelected : binding.BoundActivity;
						uxEntry.Text = string.IsNullOrEmpty(binding.BoundProperty) ?
							Resources.EntryListEditControl_NoPropertySelected : displayName;

						Height = GetHeight(Width);
					}
					else
					{
						uxStartingEntry.Checked = true;
					}
				}

				loading = false;
				UpdateButtons();
			}
		}

		private void UpdateButtons()
		{
			uxActivity.Enabled = uxBinding.Checked;
			uxEntry.Enabled = uxBinding.Checked;
		}

		private void UpdateBinding()
		{
			if (loading)
			{
				return;
			}

			// Passing null when the starting entry is checked clears the property's binding.
			if (Context.Instance is IActivityProxyEx)
			{
				((IActivityProxyEx)Context.Instance).SetBinding(Context.PropertyDescriptor.Name, uxBinding.Checked ? binding : null);
			}
		}

		private void uxEditBinding_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			EditBinding();
		}

		public void EditBinding()
		{
			IActivityProxyEx proxy = Context.Instance as IActivityProxyEx;
			// The dialog offers only properties of these three entry types.
			Type[] types = new Type[] { typeof(EntryInformation82), typeof(EntryInformationCollection), typeof(EntryListing) };

			using (ActivityBindingDialog dlg = new ActivityBindingDialog(proxy, types))
			{
				dlg.NoBindingsText = Resources.NoBindingsForEntries;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.SetBinding(binding);
				if (dlg.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
				{
					if (dlg.BindingProxy == null || String.IsNullOrEmpty(dlg.Property))
					{
						// If the user clicked OK without selecting an editable property, and the starting
						// entry radio button isn't already selected, assume the user wants to use the starting entry.
						if (!uxStartingEntry.Checked)
						{
							// Clear the binding and switch to the starting entry radio button.
							binding = new ActivityBindingProxy();
							uxStartingEntry.Checked = true;
							UpdateBinding();
						}
					}
					else
					{
						// A new binding is built only if the binding radio was off or the chosen
						// activity or property differs.
						if ((!uxBinding.Checked)
							|| !(binding.BoundActivityProxy == dlg.BindingProxy)
							|| !(binding.BoundProperty == dlg.Property))
						{
							binding = new ActivityBindingProxy();
							binding.BoundActivityProxy = dlg.BindingProxy;
							binding.BoundProperty = dlg.Property;
							uxActivity.Text = binding.BoundActivity;
							// The binding has already been replaced, so the display name is looked
							// up on the newly chosen activity.
							uxEntry.Text = GetDisplayName(dlg.BindingProxy, dlg.Property);
							uxBinding.Checked = true;
							UpdateBinding();
							Height = GetHeight(Width);
						}
					}
				}
			}
			// Also runs when the dialog is cancelled.
			UpdateButtons();
		}

		private string GetDisplayName(IActivityProxyEx proxy, string propertyName)
		{
			// Reflects on the type of the stored binding's BoundActivityProxy and returns its
			// DisplayNameAttribute text if present, otherwise the raw property name.
			if (binding != null && binding.BoundActivityProxy != null)
			{
				Type type = binding.BoundActivityProxy.GetType();
				PropertyInfo descriptor = type.GetProperty(propertyName);

				if (descriptor != null)
				{
					Attribute[] attributes = (Attribute[])descriptor.GetCustomAttributes(typeof(DisplayNameAttribute), true);
					if (attributes != null && attributes.Length > 0)
					{
						DisplayNameAttribute display = (DisplayNameAttribute)attributes[0];
						return display.DisplayName;
					}
				}
			}

			return propertyName;
		}

		private void HandleCheckChanged(object sender, EventArgs e)
		{
			// Both radios share this handler, so one toggle raises it twice; each time it
			// re-resolves the bound activity by name from the root before writing the binding.
			if (Context != null && Context.Instance is IActivityProxyEx
				&& binding != null)
			{
				ICompositeActivityProxyEx root = ((IActivityProxyEx)Context.Instance).RootActivity;
				IActivityProxyEx proxy = root.GetActivityByName(binding.BoundActivity);
				if (binding.BoundActivityProxy == null
					|| binding.BoundActivityProxy != proxy)
				{
					binding.BoundActivityProxy = proxy;
				}
			}
			UpdateBinding();
			UpdateButtons();
		}

		protected override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			uxStartingEntry.Enabled = !ReadOnly;
			uxBinding.Enabled = !ReadOnly;
			uxEditBinding.Enabled = !ReadOnly;
		}

		private void Workflow_ActivityDisplayNameChanged(object sender, ChangedEventArgs<string> e)
		{
			IActivityProxyEx proxy = (IActivityProxyEx)sender;

			if (binding != null)
			{
				// Refreshes the activity label when the renamed activity matches the binding,
				// either by reference or by display name.
				if (binding.BoundActivityProxy == proxy
					|| binding.BoundActivity == proxy.DisplayName)
				{
					uxActivity.Text = binding.BoundActivity;
				}
			}
		}

		private void uxBinding_Resize(object sender, EventArgs e)
		{
			// Left-to-right places the link after the binding radio; right-to-left places it
			// before. Example: Right 120 with margins 3 and 3 gives Left 126.
			if (RightToLeft == RightToLeft.No)
			{
				uxEditBinding.Left = (uxBinding.Right + uxBinding.Margin.Right + uxEditBinding.Margin.Left);
			}
			else
			{
				uxEditBinding.Left = (uxBinding.Left - uxBinding.Margin.Right - uxEditBinding.Margin.Left - uxEditBinding.Width);
			}
		}

		private void HandleOtherEntryContainerHeightChanged(object sender, ChangedEventArgs<int> e)
		{
			Height = uxOtherEntryContainer.Bottom;
		}

		void uxEntry_LocationChanged(object sender, EventArgs e)
		{
			// Keeps the entry label directly below the activity label, separated by both margins.
			uxEntry.Top = uxActivity.Bottom + uxActivity.Margin.Bottom + uxEntry.Margin.Top;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on explicit disposal, not during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Layout comes from resources; the container pairs each caption label with its value
		/// label.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntryListEditControl));
			this.uxActivityLabel = new System.Windows.Forms.Label();
			this.uxEntryLabel = new System.Windows.Forms.Label();
			this.uxStartingEntry = new System.Windows.Forms.RadioButton();
			this.uxEntry = new Obnevio.UI.AutoSizingLabel();
			this.uxActivity = new Obnevio.UI.AutoSizingLabel();
			this.uxOtherEntryContainer = new Obnevio.UI.FlowPanelWithLabels();
			this.uxEditBinding = new Obnevio.UI.LfLinkLabel();
			this.uxBinding = new System.Windows.Forms.RadioButton();
			this.uxOtherEntryContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// uxActivityLabel
			// 
			resources.ApplyResources(this.uxActivityLabel, "uxActivityLabel");
			this.uxActivityLabel.Name = "uxActivityLabel";
			// 
			// uxEntryLabel
			// 
			resources.ApplyResources(this.uxEntryLabel, "uxEntryLabel");
			this.uxEntryLabel.Name = "uxEntryLabel";
			// 
			// uxStartingEntry
			// 
			resources.ApplyResources(this.uxStartingEntry, "uxStartingEntry");
			this.uxStartingEntry.AutoEllipsis = true;
			this.uxStartingEntry.Name = "uxStartingEntry";
			this.uxStartingEntry.UseVisualStyleBackColor = true;
			this.uxStartingEntry.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			// 
			// uxEntry
			// 
			resources.ApplyResources(this.uxEntry, "uxEntry");
			this.uxEntry.MaximumHeight = 0;
			this.uxEntry.Name = "uxEntry";
			// 
			// uxActivity
			// 
			resources.ApplyResources(this.uxActivity, "uxActivity");
			this.uxActivity.MaximumHeight = 0;
			this.uxActivity.Name = "uxActivity";
			// 
			// uxOtherEntryContainer
			// 
			resources.ApplyResources(this.uxOtherEntryContainer, "uxOtherEntryContainer");
			this.uxOtherEntryContainer.AutoSizeHeight = true;
			this.uxOtherEntryContainer.Control1 = this.uxActivity;
			this.uxOtherEntryContainer.Control2 = this.uxEntry;
			this.uxOtherEntryContainer.Controls.Add(this.uxEntry);
			this.uxOtherEntryContainer.Controls.Add(this.uxActivity);
			this.uxOtherEntryContainer.Controls.Add(this.uxActivityLabel);
			this.uxOtherEntryContainer.Controls.Add(this.uxEntryLabel);
			this.uxOtherEntryContainer.Label1 = this.uxActivityLabel;
			this.uxOtherEntryContainer.Label2 = this.uxEntryLabel;
			this.uxOtherEntryContainer.MinimumControlWidth = 0;
			this.uxOtherEntryContainer.Name = "uxOtherEntryContainer";
			// 
			// uxEditBinding
			// 
			resources.ApplyResources(this.uxEditBinding, "uxEditBinding");
			this.uxEditBinding.Cursor = System.Windows.Forms.Cursors.Hand;
			this.uxEditBinding.LookStupidLikeStandardLinkLabel = true;
			this.uxEditBinding.Name = "uxEditBinding";
			this.uxEditBinding.SpaceClicksLink = false;
			this.uxEditBinding.UseSystemPainting = true;
			this.uxEditBinding.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(uxEditBinding_LinkClicked);
			// 
			// uxBinding
			// 
			resources.ApplyResources(this.uxBinding, "uxBinding");
			this.uxBinding.Name = "uxBinding";
			this.uxBinding.TabStop = true;
			this.uxBinding.UseVisualStyleBackColor = true;
			this.uxBinding.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			this.uxBinding.Resize += new System.EventHandler(this.uxBinding_Resize);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxBinding);
			this.Controls.Add(this.uxEditBinding);
			this.Controls.Add(this.uxStartingEntry);
			this.Controls.Add(this.uxOtherEntryContainer);
			this.Name = "EntryListEditControl";
			this.uxOtherEntryContainer.ResumeLayout(false);
			this.uxOtherEntryContainer.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
