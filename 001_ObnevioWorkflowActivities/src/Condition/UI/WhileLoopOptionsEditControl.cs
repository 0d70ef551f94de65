/*
 * Edits WhileLoopOptions in a WinForms panel. Load copies the options into the controls, and
 * control events call Save, which builds a new options object and assigns Value only when it
 * differs. Assigning Value raises OnValueChanged, which calls Load again. The isLoading flag keeps
 * Save from running while Load sets controls, because those assignments fire the same change
 * handlers. The limit field accepts tokens from the edited activity's proxy, with that activity's
 * own tokens filtered out.
 */
using System;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Condition.UI
{
	internal class WhileLoopOptionsEditControl : EditPanelControlBase
	{
		private bool isLoading = false;
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox uxEnableCheckBox;
		private TokenSpinControlWithMenu uxLimit;
		private System.Windows.Forms.Label uxCheckTypeLabel;
		private System.Windows.Forms.RadioButton uxBeforeRunningActivities;
		private System.Windows.Forms.RadioButton uxAfterRunningActivities;
		private System.Windows.Forms.Label uxCounterBasedLabel;
		private System.Windows.Forms.RadioButton uxOneBasedCounter;
		private System.Windows.Forms.RadioButton uxZeroBasedCounter;
		private System.Windows.Forms.Panel uxCounterStylePanel;
		private global::Obnevio.UI.HelpLink uxHelp;

		public WhileLoopOptionsEditControl()
		{
			InitializeComponent();

			uxHelp.ToolTipText = Obnevio.Workflow.Resources.WhileLoopActivity_AdvancedOptions_Tooltip;
			// The limit is saved both on every value change and when focus leaves the field.
			uxLimit.LostFocus += uxLimit_LostFocus;
			this.uxLimit.ValueChanged += SomeStuffChanged;
		}

		public WhileLoopOptions Options
		{
			get
			{
				// Throws InvalidCastException if Value holds anything other than WhileLoopOptions.
				return (WhileLoopOptions)Value;
			}
		}

		public override void Save()
		{
			if (isLoading) return;

			WhileLoopOptions whileLoopOptions = new WhileLoopOptions();
			whileLoopOptions.MaxIterationsEnabled = this.uxEnableCheckBox.Checked;
			whileLoopOptions.MaxIterations = this.uxLimit.Value;
			// Any state other than the before button being checked is saved as Subsequent.
			whileLoopOptions.CheckType = uxBeforeRunningActivities.Checked ? LoopCheckType.Prior : LoopCheckType.Subsequent;
			whileLoopOptions.OneBasedIteration = this.uxOneBasedCounter.Checked;

			// Comparing first avoids assigning Value when nothing changed, which would otherwise
			// trigger OnValueChanged and reload the controls.
			if (!whileLoopOptions.Equals((WhileLoopOptions)Value))
			{
				this.Value = whileLoopOptions;
			}
		}

		public override void Load()
		{
			this.isLoading = true;
			try
			{
				WhileLoopOptions whileLoopOptions = this.Options;
				this.uxEnableCheckBox.Checked = whileLoopOptions.MaxIterationsEnabled;
				// MaxIterations is shown through ToString; Save assigns the spin control's Value
				// back to MaxIterations.
				this.uxLimit.Value = whileLoopOptions.MaxIterations.ToString();
				this.uxLimit.Enabled = this.uxEnableCheckBox.Checked;

				// Both buttons in each pair are set explicitly, so the controls match the options
				// whatever they showed before.
				if (whileLoopOptions.CheckType == LoopCheckType.Prior)
				{
					this.uxBeforeRunningActivities.Checked = true;
					this.uxAfterRunningActivities.Checked = false;
				}
				else
				{
					this.uxBeforeRunningActivities.Checked = false;
					this.uxAfterRunningActivities.Checked = true;
				}

				if (whileLoopOptions.OneBasedIteration)
				{
					this.uxOneBasedCounter.Checked = true;
					this.uxZeroBasedCounter.Checked = false;
				}
				else
				{
					this.uxOneBasedCounter.Checked = false;
					this.uxZeroBasedCounter.Checked = true;
				}
			}
			finally
			{
				this.isLoading = false;
			}
		}

		public override void RefreshValue()
		{
			Load();
			base.RefreshValue();
		}

		protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);
			Load();
		}

		protected override void OnContextChanged()
		{
			base.OnContextChanged();
			RefreshContext();
		}

		public override void RefreshContext()
		{
			base.RefreshContext();

			// Tokens are cleared first, so a context without an activity proxy leaves the limit
			// with no proxy tokens.
			uxLimit.ClearProxyTokens();
			if (Context != null && Context.Instance is IActivityProxyEx)
			{
				SetProxyTokens((IActivityProxyEx)Context.Instance);
			}
		}

		private void SetProxyTokens(IActivityProxyEx proxy)
		{
			uxLimit.SetProxyTokens(proxy, FilterMyTokens, proxy);
			// Reparsing makes text already in the box reflect the newly supplied token set.
			uxLimit.TextBox.ReparseTokens();
		}


		protected override void OnReadOnlyChanged()
		{
			// Force these values to the correct state
			this.uxLimit.ReadOnly = ReadOnly;

			this.uxEnableCheckBox.Enabled = !this.ReadOnly;
			this.uxCounterStylePanel.Enabled = !this.ReadOnly;
			this.uxAfterRunningActivities.Enabled = !this.ReadOnly;
			this.uxBeforeRunningActivities.Enabled = !this.ReadOnly;
			this.uxCheckTypeLabel.Enabled = !this.ReadOnly;
		}

		protected void uxLimit_LostFocus(object sender, EventArgs e)
		{
			Save();
		}

		private void SomeStuffChanged(object sender, EventArgs e)
		{
			Save();
		}

		private void HandleEnableIterationsCheckChanged(object sender, EventArgs e)
		{
			UpdateUI();
			Save();
		}

		private void UpdateUI()
		{
			// The limit can be edited only when the cap is enabled and the panel is not read-only.
			this.uxLimit.Enabled = this.uxEnableCheckBox.Checked && !ReadOnly;
		}

		private void HandleCheckChanged(object sender, EventArgs e)
		{
			// Only save the result when the radio button gets checked
			RadioButton radioButton = sender as RadioButton;
			// Switching radio buttons raises CheckedChanged on both buttons, so this saves once
			// per switch, on the button that becomes checked; other senders always save.
			if (radioButton == null || radioButton.Checked) Save();
		}

		private bool FilterMyTokens(Token token, object state)
		{
			IActivityProxyEx proxyEx = state as IActivityProxyEx;

			// Check to see if this is a token coming from the activity itself.
			// If so, then we do not need to show it in the menu
			if (proxyEx != null && proxyEx.SafeName == token.ActivityName)
				return false;

			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Builds and lays out the controls from resources. It sets the limit's Minimum to 1, wires
		/// the checkbox to HandleEnableIterationsCheckChanged, and wires all four radio buttons to
		/// HandleCheckChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhileLoopOptionsEditControl));
			this.uxEnableCheckBox = new System.Windows.Forms.CheckBox();
			this.uxLimit = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
			this.uxCheckTypeLabel = new System.Windows.Forms.Label();
			this.uxBeforeRunningActivities = new System.Windows.Forms.RadioButton();
			this.uxAfterRunningActivities = new System.Windows.Forms.RadioButton();
			this.uxCounterBasedLabel = new System.Windows.Forms.Label();
			this.uxOneBasedCounter = new System.Windows.Forms.RadioButton();
			this.uxZeroBasedCounter = new System.Windows.Forms.RadioButton();
			this.uxCounterStylePanel = new System.Windows.Forms.Panel();
			this.uxHelp = new Obnevio.UI.HelpLink();
			this.uxCounterStylePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// uxEnableCheckBox
			// 
			resources.ApplyResources(this.uxEnableCheckBox, "uxEnableCheckBox");
			this.uxEnableCheckBox.AutoEllipsis = true;
			this.uxEnableCheckBox.Name = "uxEnableCheckBox";
			this.uxEnableCheckBox.UseVisualStyleBackColor = true;
			this.uxEnableCheckBox.CheckedChanged += new System.EventHandler(this.HandleEnableIterationsCheckChanged);
			// 
			// uxLimit
			// 
			resources.ApplyResources(this.uxLimit, "uxLimit");
			this.uxLimit.BackColor = System.Drawing.Color.Transparent;
			this.uxLimit.CacheTokensForTextBox = false;
			this.uxLimit.DisplayFormat = null;
			this.uxLimit.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.uxLimit.Name = "uxLimit";
			this.uxLimit.ReplaceNonTokenValues = true;
			this.uxLimit.RightToLeftLayout = false;
			this.uxLimit.ShowTokenDialogItem = true;
			this.uxLimit.SupportsGoToDefinition = false;
			this.uxLimit.SupportsTokenEditor = true;
			this.uxLimit.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
			// 
			// uxCheckTypeLabel
			// 
			resources.ApplyResources(this.uxCheckTypeLabel, "uxCheckTypeLabel");
			this.uxCheckTypeLabel.AutoEllipsis = true;
			this.uxCheckTypeLabel.Name = "uxCheckTypeLabel";
			// 
			// uxBeforeRunningActivities
			// 
			resources.ApplyResources(this.uxBeforeRunningActivities, "uxBeforeRunningActivities");
			this.uxBeforeRunningActivities.AutoEllipsis = true;
			this.uxBeforeRunningActivities.Name = "uxBeforeRunningActivities";
			this.uxBeforeRunningActivities.TabStop = true;
			this.uxBeforeRunningActivities.UseVisualStyleBackColor = true;
			this.uxBeforeRunningActivities.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			// 
			// uxAfterRunningActivities
			// 
			resources.ApplyResources(this.uxAfterRunningActivities, "uxAfterRunningActivities");
			this.uxAfterRunningActivities.AutoEllipsis = true;
			this.uxAfterRunningActivities.Name = "uxAfterRunningActivities";
			this.uxAfterRunningActivities.TabStop = true;
			this.uxAfterRunningActivities.UseVisualStyleBackColor = true;
			this.uxAfterRunningActivities.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			// 
			// uxCounterBasedLabel
			// 
			resources.ApplyResources(this.uxCounterBasedLabel, "uxCounterBasedLabel");
			this.uxCounterBasedLabel.AutoEllipsis = true;
			this.uxCounterBasedLabel.Name = "uxCounterBasedLabel";
			// 
			// uxOneBasedCounter
			// 
			resources.ApplyResources(this.uxOneBasedCounter, "uxOneBasedCounter");
			this.uxOneBasedCounter.Name = "uxOneBasedCounter";
			this.uxOneBasedCounter.TabStop = true;
			this.uxOneBasedCounter.UseVisualStyleBackColor = true;
			this.uxOneBasedCounter.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			// 
			// uxZeroBasedCounter
			// 
			resources.ApplyResources(this.uxZeroBasedCounter, "uxZeroBasedCounter");
			this.uxZeroBasedCounter.Name = "uxZeroBasedCounter";
			this.uxZeroBasedCounter.TabStop = true;
			this.uxZeroBasedCounter.UseVisualStyleBackColor = true;
			this.uxZeroBasedCounter.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
			// 
			// uxCounterStylePanel
			// 
			resources.ApplyResources(this.uxCounterStylePanel, "uxCounterStylePanel");
			this.uxCounterStylePanel.Controls.Add(this.uxCounterBasedLabel);
			this.uxCounterStylePanel.Controls.Add(this.uxHelp);
			this.uxCounterStylePanel.Controls.Add(this.uxOneBasedCounter);
			this.uxCounterStylePanel.Controls.Add(this.uxZeroBasedCounter);
			this.uxCounterStylePanel.Name = "uxCounterStylePanel";
			// 
			// uxHelp
			// 
			resources.ApplyResources(this.uxHelp, "uxHelp");
			this.uxHelp.HelpLinkStyle = global::Obnevio.ComponentModel.HelpLinkStyle.Link;
			this.uxHelp.Name = "uxHelp";
			this.uxHelp.SpaceBarClicksLink = false;
			this.uxHelp.TabStop = false;
			this.uxHelp.ToolTipDuration = 12000;
			this.uxHelp.VideoUrl = null;
			this.uxHelp.WebsiteUrl = null;
			// 
			// WhileLoopOptionsEditControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxCounterStylePanel);
			this.Controls.Add(this.uxAfterRunningActivities);
			this.Controls.Add(this.uxBeforeRunningActivities);
			this.Controls.Add(this.uxCheckTypeLabel);
			this.Controls.Add(this.uxLimit);
			this.Controls.Add(this.uxEnableCheckBox);
			this.DoubleBuffered = true;
			this.Name = "WhileLoopOptionsEditControl";
			this.uxCounterStylePanel.ResumeLayout(false);
			this.uxCounterStylePanel.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
