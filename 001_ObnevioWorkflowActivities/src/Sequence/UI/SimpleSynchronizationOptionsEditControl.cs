/*
 * WinForms panel for editing a SimpleSynchronizationOptions value: a token text box for the
 * locking criteria, a pair of workflow and global scope radio buttons, and a timeout number. The
 * controls are stacked by hand from top to bottom. GetHeight and UpdateLayout add up the same
 * heights and margins, so the reported height matches the height actually laid out. OnLoadValue
 * copies the options into the controls. Changes in the controls call Save, and OnSaveValue writes
 * a modified clone back only when it differs from the current value.
 */
using System;
using System.Windows.Forms;
using ToolTip = System.Windows.Forms.ToolTip;
using System.ComponentModel;

using Obnevio.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.Sequence.UI
{
	/// <summary>
	/// Summary description for SimpleSynchronizationOptionsEditControl.
	/// </summary>
    public class SimpleSynchronizationOptionsEditControl : ActivityEditPanelControl, IHeightDependsOnWidth
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Obnevio.Workflow.UI.TokenTextboxWithMenu uxSynchronizationContext;
        private AutoSizingLabel uxSynchronizationIDLabel;
		private System.Windows.Forms.Label uxTimeoutLabel;
		private FlowPanel uxTimeoutContainer;
		/// <summary>
		/// Limited to 100..60000 in InitializeComponent, and both OnLoadValue and OnSaveValue
		/// depend on those bounds.
		/// </summary>
		private System.Windows.Forms.NumericUpDown uxTimeout;
		private System.Windows.Forms.Label uxTimeoutUnitsLabel;
		private System.Windows.Forms.RadioButton uxWorkflowScope;
		private System.Windows.Forms.RadioButton uxGlobalScope;
		private AutoSizingLabel uxScopeLabel;
        private ToolTip uxToolTip;

        public SimpleSynchronizationOptionsEditControl()
        {
            // The handler is attached after InitializeComponent, so the designer's property setup
            // does not trigger Save through it.
            InitializeComponent();

            this.uxSynchronizationContext.ValueChanged += new EventHandler<ChangedEventArgs<string>>(uxSynchronizationContext_ValueChanged);
            UpdateLayout(Width);
        }

        #region IHeightDependsOnWidth Members

        /// <summary>
        /// Both functions add 3 to the width and measure the two wrapping labels with GetHeight
        /// while using Height for the other controls. Keep this sum in step with UpdateLayout.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            proposedWidth = proposedWidth + 3;

            int height = uxSynchronizationIDLabel.GetHeight(proposedWidth);
            height += uxSynchronizationIDLabel.Margin.Bottom + uxSynchronizationContext.Margin.Top + uxSynchronizationContext.Height;

            height += uxSynchronizationContext.Margin.Bottom + uxScopeLabel.Margin.Top + uxScopeLabel.GetHeight(proposedWidth);
            height += uxScopeLabel.Margin.Bottom + uxWorkflowScope.Margin.Top + uxWorkflowScope.Height;
            height += uxWorkflowScope.Margin.Bottom + uxGlobalScope.Margin.Top + uxGlobalScope.Height;
            height += uxGlobalScope.Margin.Bottom + uxTimeoutLabel.Margin.Top + uxTimeoutLabel.Height;
            height += uxTimeoutLabel.Margin.Bottom + uxTimeoutContainer.Margin.Top + uxTimeoutContainer.Height;

            return height;
        }
        #endregion

        #region IPropertyEditor Members

        /// <summary>
        /// Used as the entry point for editing, and the fallback step in EditValue.
        /// </summary>
        public override void EditProperty()
        {
            this.uxSynchronizationContext.TextBox.SelectAll();
            this.uxSynchronizationContext.TextBox.Focus();
        }

        /// <summary>
        /// Each call moves focus one step through a fixed cycle: text box, then the checked scope
        /// button, then the timeout, then the next property. When focus is anywhere else, the cycle
        /// restarts at the text box.
        /// </summary>
        public override void EditValue()
        {
            if (this.uxSynchronizationContext.ContainsFocus)
            {
                if (uxGlobalScope.Checked)
                    uxGlobalScope.Focus();
                else
                    uxWorkflowScope.Focus();
            }
            else if (this.uxWorkflowScope.ContainsFocus || this.uxGlobalScope.ContainsFocus)
            {
                this.uxTimeout.Focus();
            }
            else if (this.uxTimeout.ContainsFocus)
            {
                this.SelectNextProperty();
            }
            else
            {
                EditProperty();
            }
        }
        #endregion

        protected override void OnWidthChanged(ChangedEventArgs<int> e)
        {
            base.OnWidthChanged(e);

            // Guards against width changes that arrive before InitializeComponent has created the
            // controls.
            if (this.uxSynchronizationContext != null)
            {
                // Labels get the same extra 3 pixels that GetHeight and UpdateLayout use when
                // measuring, while the radio buttons fit inside the width minus their horizontal
                // margins.
                this.uxSynchronizationIDLabel.Width = this.Width + 3;
                this.uxScopeLabel.Width = this.Width + 3;
                this.uxWorkflowScope.Width = Width - uxWorkflowScope.Margin.Horizontal;
                this.uxGlobalScope.Width = Width - uxGlobalScope.Margin.Horizontal;

                UpdateLayout(e.NewValue);
            }
        }

        /// <summary>
        /// Sets each control's Top to the previous control's bottom plus that control's bottom
        /// margin plus this control's top margin. For example, a label 15 high with margins of 3
        /// and 3 puts the text box at Top 21. Finally the panel Height is set to the bottom of the
        /// timeout container.
        /// </summary>
        protected void UpdateLayout(int width)
        {
            // Returns early when the controls have not been created yet.
            if (uxSynchronizationIDLabel == null)
                return;

            width = width + 3;
            int currentTop; 
  
            currentTop = uxSynchronizationIDLabel.GetHeight(width) + this.uxSynchronizationIDLabel.Margin.Bottom + this.uxSynchronizationContext.Margin.Top;
            this.uxSynchronizationContext.Top = currentTop; 

            currentTop = currentTop + this.uxSynchronizationContext.Height + this.uxSynchronizationContext.Margin.Bottom + this.uxScopeLabel.Margin.Top;
            this.uxScopeLabel.Top = currentTop;

            currentTop = currentTop + this.uxScopeLabel.GetHeight(width) + this.uxScopeLabel.Margin.Bottom + this.uxWorkflowScope.Margin.Top;
            this.uxWorkflowScope.Top = currentTop;

            currentTop = currentTop + this.uxWorkflowScope.Height + this.uxWorkflowScope.Margin.Bottom + this.uxGlobalScope.Margin.Top;
            this.uxGlobalScope.Top = currentTop;

            currentTop = currentTop + this.uxGlobalScope.Height+ this.uxGlobalScope.Margin.Bottom + this.uxTimeoutLabel.Margin.Top;
            this.uxTimeoutLabel.Top = currentTop;

            currentTop = currentTop + this.uxTimeoutLabel.Height + this.uxTimeoutLabel.Margin.Bottom + this.uxTimeoutContainer.Margin.Top;
            this.uxTimeoutContainer.Top = currentTop;

            currentTop = currentTop + this.uxTimeoutContainer.Height;
            this.Height = currentTop;
        }

        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();

            // Refreshes the tokens the text box offers from ContextActivity.
            this.uxSynchronizationContext.SetProxyTokens2(ContextActivity, false);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxSynchronizationContext.ReadOnly = this.ReadOnly;
            // RadioButton has no ReadOnly property, so the scope buttons are disabled instead.
            this.uxGlobalScope.Enabled = !this.ReadOnly;
            this.uxWorkflowScope.Enabled = !this.ReadOnly;
            this.uxTimeout.ReadOnly = this.ReadOnly;
        }

        protected override void OnLoadValue()
        {
            // The cast requires Value to be a SimpleSynchronizationOptions; any other type throws
            // InvalidCastException.
            SimpleSynchronizationOptions options = (SimpleSynchronizationOptions)this.Value;

            this.uxSynchronizationContext.Value = options.LockingCriteria;
            this.uxWorkflowScope.Checked = options.WorkflowScoped; 
            // Global scope is always set to the opposite of workflow scope, so exactly one of the
            // pair is checked.
            this.uxGlobalScope.Checked = !this.uxWorkflowScope.Checked;

            decimal timeoutValue = options.LockingTimeout;

            // NumericUpDown.Value throws when set outside Minimum..Maximum, so stored values are
            // clamped first. For example, 50 loads as 100 and 90000 loads as 60000.
            if (timeoutValue < uxTimeout.Minimum)
            {
                timeoutValue = uxTimeout.Minimum;
            }
            else if (timeoutValue > uxTimeout.Maximum)
            {
                timeoutValue = uxTimeout.Maximum;
            }

            this.uxTimeout.Value = timeoutValue;
        }

        protected override void OnSaveValue()
        {
            SimpleSynchronizationOptions options = (SimpleSynchronizationOptions)this.Value;

            // Edits go to a clone so the current Value object is never changed in place.
            SimpleSynchronizationOptions newOptions = options.Clone();

            // decimal.ToInt32 truncates any fractional part of the control's value.
            newOptions.LockingTimeout = decimal.ToInt32(this.uxTimeout.Value);
            newOptions.WorkflowScoped = uxWorkflowScope.Checked;
            newOptions.LockingCriteria = this.uxSynchronizationContext.Value;

            // Value is assigned only when Equals reports a difference, so a Save with nothing
            // changed leaves Value untouched.
            if (newOptions.Equals(options) == false)
            {
                this.Value = newOptions;
            }
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            // Reloads the controls from the refreshed Value.
            this.Load();
        }

        private void HandleGlobalScopeCheckChanged(object sender, EventArgs e)
        {
            // Switching scope raises CheckedChanged on both buttons, and saving only for the one
            // that became checked gives a single Save.
            if (uxGlobalScope.Checked)
                this.Save();
        }

        private void HandleWorkflowScopeChanged(object sender, EventArgs e)
        {
            if (uxWorkflowScope.Checked)
                this.Save();
        }

        /// <summary>
        /// Wired to the timeout's LostFocus rather than ValueChanged, so a new timeout is saved
        /// when focus leaves the control.
        /// </summary>
        private void HandleTimeoutValueChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxSynchronizationContext_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // components is disposed only on an explicit Dispose, and the base class is always
            // disposed.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleSynchronizationOptionsEditControl));
			this.uxSynchronizationContext = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxSynchronizationIDLabel = new AutoSizingLabel();
			this.uxTimeoutLabel = new System.Windows.Forms.Label();
			this.uxTimeoutContainer = new FlowPanel();
			this.uxTimeoutUnitsLabel = new System.Windows.Forms.Label();
			this.uxTimeout = new System.Windows.Forms.NumericUpDown();
			this.uxScopeLabel = new AutoSizingLabel();
			this.uxGlobalScope = new System.Windows.Forms.RadioButton();
			this.uxWorkflowScope = new System.Windows.Forms.RadioButton();
            this.uxToolTip = new ToolTip(this.components);
            this.uxTimeoutContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // uxSynchronizationContext
            // 
            resources.ApplyResources(this.uxSynchronizationContext, "uxSynchronizationContext");
            this.uxSynchronizationContext.BackColor = System.Drawing.Color.Transparent;
            this.uxSynchronizationContext.CacheTokensForTextBox = false;
            this.uxSynchronizationContext.LoadChildrentActivityTokens = false;
            this.uxSynchronizationContext.Name = "uxSynchronizationContext";
            this.uxSynchronizationContext.RightToLeftLayout = false;
            this.uxSynchronizationContext.ShowTokenDialogItem = true;
            this.uxSynchronizationContext.SupportsGoToDefinition = false;
            this.uxSynchronizationContext.SupportsTokenEditor = true;
            // 
            // uxSynchronizationIDLabel
            // 
            resources.ApplyResources(this.uxSynchronizationIDLabel, "uxSynchronizationIDLabel");
            this.uxSynchronizationIDLabel.MaximumHeight = 0;
            this.uxSynchronizationIDLabel.Name = "uxSynchronizationIDLabel";
            this.uxToolTip.SetToolTip(this.uxSynchronizationIDLabel, resources.GetString("uxSynchronizationIDLabel.ToolTip"));
            // 
            // uxTimeoutLabel
            // 
			resources.ApplyResources(this.uxTimeoutLabel, "uxTimeoutLabel");
			this.uxTimeoutLabel.AutoEllipsis = true;
            this.uxTimeoutLabel.Name = "uxTimeoutLabel";
            // 
            // uxTimeoutContainer
            // 
            resources.ApplyResources(this.uxTimeoutContainer, "uxTimeoutContainer");
            this.uxTimeoutContainer.ArrangeByTabOrder = true;
            this.uxTimeoutContainer.Controls.Add(this.uxTimeoutUnitsLabel);
            this.uxTimeoutContainer.Controls.Add(this.uxTimeout);
            this.uxTimeoutContainer.Name = "uxTimeoutContainer";
            // 
            // uxTimeoutUnitsLabel
            // 
			resources.ApplyResources(this.uxTimeoutUnitsLabel, "uxTimeoutUnitsLabel");
            this.uxTimeoutUnitsLabel.Name = "uxTimeoutUnitsLabel";
            // 
            // uxTimeout
            // 
			resources.ApplyResources(this.uxTimeout, "uxTimeout");
			this.uxTimeout.Maximum = new decimal(new int[] {
                                                               60000,
                                                               0,
                                                               0,
                                                               0});
			this.uxTimeout.Minimum = new decimal(new int[] {
                                                               100,
                                                               0,
                                                               0,
                                                               0});
            this.uxTimeout.Name = "uxTimeout";
            this.uxTimeout.Value = new decimal(new int[] {
                                                             100,
                                                             0,
                                                             0,
                                                             0});
            this.uxTimeout.LostFocus += new EventHandler(this.HandleTimeoutValueChanged);
            // 
            // uxScopeLabel
            // 
            resources.ApplyResources(this.uxScopeLabel, "uxScopeLabel");
            this.uxScopeLabel.MaximumHeight = 0;
            this.uxScopeLabel.Name = "uxScopeLabel";
            // 
            // uxGlobalScope
            // 
			resources.ApplyResources(this.uxGlobalScope, "uxGlobalScope");
			this.uxGlobalScope.AutoEllipsis = true;
            this.uxGlobalScope.Checked = true;
            this.uxGlobalScope.Name = "uxGlobalScope";
            this.uxGlobalScope.TabStop = true;
            this.uxGlobalScope.UseVisualStyleBackColor = true;
            this.uxGlobalScope.CheckedChanged += new EventHandler(this.HandleGlobalScopeCheckChanged);
            // 
            // uxWorkflowScope
            // 
			resources.ApplyResources(this.uxWorkflowScope, "uxWorkflowScope");
			this.uxWorkflowScope.AutoEllipsis = true;
            this.uxWorkflowScope.Name = "uxWorkflowScope";
            this.uxWorkflowScope.UseVisualStyleBackColor = true;
            this.uxWorkflowScope.CheckedChanged += new EventHandler(this.HandleWorkflowScopeChanged);
            // 
            //uxToolTip
            //
            this.uxToolTip.AutoPopDelay = 10000;
            this.uxToolTip.InitialDelay = 500;
            this.uxToolTip.ReshowDelay = 100;
            //
            // SimpleSynchronizationOptionsEditControl
            //
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxWorkflowScope);
            this.Controls.Add(this.uxGlobalScope);
            this.Controls.Add(this.uxSynchronizationIDLabel);
            this.Controls.Add(this.uxTimeoutContainer);
            this.Controls.Add(this.uxSynchronizationContext);
            this.Controls.Add(this.uxScopeLabel);
            this.Controls.Add(this.uxTimeoutLabel);
            this.Name = "SimpleSynchronizationOptionsEditControl";
            this.uxTimeoutContainer.ResumeLayout(false);
            this.uxTimeoutContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxTimeout)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
