/*
 * Provides a designer edit panel for token-tracking options. Two radio buttons choose between
 * recording every token and recording a listed set, and a token list plus a browse link edit that
 * set. Load copies the bound TrackTokenOptions into the controls. Each user change calls Save,
 * which builds a new TrackTokenOptions and assigns it to Value only when the mode or token list
 * differs. The isLoading flag stops Load and Save from feeding each other, and the panel height
 * follows the token list's suggested height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Tracking.UI
{
    public class TrackTokenEditControlEx : Obnevio.UI.EditPanel.EditPanelControlBase
    {
        /// <summary>
        /// True while Load or Save runs; either method returns at once if it is already set.
        /// </summary>
        private bool isLoading;

        public TrackTokenEditControlEx()
        {
            InitializeComponent();

            // Value edits in the list are hooked here, while additions and removals are hooked in
            // InitializeComponent; all three save and then resize.
            this.uxEditTokensControl.ItemValueChanged += uxEditTokensControl_ItemValueChanged;
        }

        /// <summary>
        /// Null when there is no edit context or its instance is not an IActivityProxyEx.
        /// </summary>
        protected IActivityProxyEx ContextActivity
        {
            get
            {
                var editContext = this.Context;
                if (editContext != null && editContext.Instance is IActivityProxyEx)
                {
                    return (IActivityProxyEx)editContext.Instance;
                }
                return null;
            }
        }

        private TrackTokenOptions Options
        {
            // Direct cast, so Load expects Value to be a TrackTokenOptions; Save uses as and
            // tolerates null.
            get { return (TrackTokenOptions)Value; }
        }

        public override void Load()
        {
            if (!isLoading)
            {
                isLoading = true;
                try
                {
                    // Setting the radio buttons below fires their CheckedChanged handlers, which
                    // call Save; isLoading makes those calls return without writing back.
                    TrackTokenOptions opts = this.Options;

                    // Load mode.
                    uxRecordAllTokens.Checked = opts.TrackTokenManager;
                    uxRecordThese.Checked = !opts.TrackTokenManager;

                    // Set token values.
                    uxEditTokensControl.Values = opts.Tokens.ToArray();

                    UpdateHeight();
                }
                finally
                {
                    isLoading = false;
                }
            }
        }


        public override void Save()
        {
            if (!isLoading)
            {
                // Held during the assignment below, so any Load reached through the value change
                // returns at once instead of reloading the controls.
                isLoading = true;

                TrackTokenOptions currentOptions = this.Value as TrackTokenOptions;
                string[] opts = currentOptions != null ? currentOptions.Tokens.ToArray() : null;

                string[] valTokens = uxEditTokensControl.Values;

                bool managerMode = uxRecordAllTokens.Checked;

                // A new options object is assigned instead of changing the current one, and with
                // no current options one is always created. Switching to the listed-tokens mode
                // with an unchanged list still saves, because the mode differs.
                if (currentOptions == null || currentOptions.TrackTokenManager != managerMode || !valTokens.HasSameContents(opts, false))
                {
                    TrackTokenOptions newOptions = new TrackTokenOptions();
                    newOptions.TrackTokenManager = managerMode;
                    newOptions.Tokens = new List<string>(valTokens);

                    this.Value = newOptions;
                }

                isLoading = false;
            }
        }

        public override void RefreshContext()
        {
            // The token list receives the edited activity, or null, before the base refresh runs.
            uxEditTokensControl.Activity = ContextActivity;
            base.RefreshContext();
        }

        public override void RefreshValue()
        {
            base.RefreshValue();

            // Load from value.
            Load();
        }

        public override void EditProperty()
        {
            // Focus goes to whichever radio button is checked; if neither is, nothing gets focus.
            if (uxRecordAllTokens.Checked)
            {
                uxRecordAllTokens.Focus();
            }
            else if (uxRecordThese.Checked)
            {
                uxRecordThese.Focus();
            }
        }

        public override void EditValue()
        {
            // Each call moves focus one step: from the all-tokens button to the next property;
            // from the listed-tokens button to the link, then to the token list, then to the next
            // property; from anywhere else to the checked button.
            if (uxRecordAllTokens.Focused)
            {
                // Set focus to next property.
                base.SelectNextProperty();
            }
            else if (uxRecordThese.Focused)
            {
                uxAddFromActivities.Focus();
            }
            else if (uxAddFromActivities.Focused)
            {
                // Move focus to the token control.
                this.uxEditTokensControl.Focus();
            }
            else if (this.uxEditTokensControl.ContainsFocus)
            {
                // Set focus to next property.
                base.SelectNextProperty();
            }
            else
            {
                if (uxRecordAllTokens.Checked)
                {
                    uxRecordAllTokens.Focus();
                }
                else if (uxRecordThese.Checked)
                {
                    uxRecordThese.Focus();
                }
            }
        }

        public override int GetHeight(int proposedWidth)
        {
            // Same formula as UpdateHeight: with the list at Top 48 suggesting 120, the height is
            // 168.
            return this.uxEditTokensControl.Top
                + this.uxEditTokensControl.GetSuggestedHeight();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Read-only mode disables the buttons and link and marks the list read-only;
            // UpdateState then keeps the link disabled even in listed-tokens mode.
            this.uxEditTokensControl.ReadOnly = this.ReadOnly;

            this.uxAddFromActivities.Enabled = !this.ReadOnly;
            this.uxRecordAllTokens.Enabled = !this.ReadOnly;
            this.uxRecordThese.Enabled = !this.ReadOnly;

            this.UpdateState();
            this.UpdateHeight();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            // Refresh the context values.
            RefreshContext();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Load from value.
            Load();
        }

        private void UpdateState()
        {
            // The token list is usable only in listed-tokens mode; the link also requires the
            // panel to be editable.
            this.uxEditTokensControl.Enabled = this.uxRecordThese.Checked;
            this.uxAddFromActivities.Enabled = this.uxRecordThese.Checked && !this.ReadOnly;
        }

        private void uxRecordAllTokens_CheckedChanged(object sender, EventArgs e)
        {
            // A switch fires CheckedChanged on both buttons; only the newly checked one saves, so
            // one switch means one save.
            if (this.uxRecordAllTokens.Checked)
            {
                this.Save();
            }

            this.UpdateState();
        }

        private void uxRecordThese_CheckedChanged(object sender, EventArgs e)
        {
            if (this.uxRecordThese.Checked)
            {
                this.Save();
            }

            this.UpdateState();
        }

        private void uxEditTokensControl_ItemAdded(object sender, EventArgs e)
        {
            Save();
            UpdateHeight();
        }

        private void uxEditTokensControl_ItemRemoved(object sender, EventArgs e)
        {
            Save();
            UpdateHeight();
        }

        private void uxEditTokensControl_ItemValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            Save();
            UpdateHeight();
        }

        private void uxAddFromActivities_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (ActivityTokenBrowserDialog dlg = new ActivityTokenBrowserDialog(this.ContextActivity))
            {
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    // The case-insensitive set keeps "Name" and "name" as one token and drops
                    // selections already in the list.
                    HashSet<string> currentTokens = new HashSet<string>(this.uxEditTokensControl.Values, StringComparer.OrdinalIgnoreCase);
                    foreach (var token in dlg.SelectedTokens)
                    {
                        // Add the selected tokens.
                        currentTokens.Add(token);
                    }
                    TrackTokenOptions currentOptions = this.Value as TrackTokenOptions;
                    string[] opts = currentOptions != null ? currentOptions.Tokens.ToArray() : null;

                    string[] valTokens = currentTokens.ToArray();
                    // Nothing changes unless the merged list differs from the stored tokens; the
                    // list is filled before Save because Save reads its values from the control.
                    if (!valTokens.HasSameContents(opts, false))
                    {
                        // Save.
                        uxEditTokensControl.Values = valTokens;
                        UpdateHeight();
                        this.Save();
                    }
                }
            }
        }

        private void UpdateHeight()
        {
            this.Height = this.uxEditTokensControl.Top + this.uxEditTokensControl.GetSuggestedHeight();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on an explicit Dispose call, not from
            // a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackTokenEditControlEx));
            this.uxRecordAllTokens = new System.Windows.Forms.RadioButton();
            this.uxRecordThese = new System.Windows.Forms.RadioButton();
            this.uxAddFromActivities = new System.Windows.Forms.LinkLabel();
            this.uxEditTokensControl = new Obnevio.Workflow.Activities.Tracking.UI.EditTokenControl();
            this.SuspendLayout();
            // 
            // uxRecordAllTokens
            // 
            resources.ApplyResources(this.uxRecordAllTokens, "uxRecordAllTokens");
            this.uxRecordAllTokens.AutoEllipsis = true;
            this.uxRecordAllTokens.Name = "uxRecordAllTokens";
            this.uxRecordAllTokens.TabStop = true;
            this.uxRecordAllTokens.UseVisualStyleBackColor = true;
            this.uxRecordAllTokens.CheckedChanged += new System.EventHandler(this.uxRecordAllTokens_CheckedChanged);
            // 
            // uxRecordThese
            // 
            resources.ApplyResources(this.uxRecordThese, "uxRecordThese");
            this.uxRecordThese.AutoEllipsis = true;
            this.uxRecordThese.Name = "uxRecordThese";
            this.uxRecordThese.TabStop = true;
            this.uxRecordThese.UseVisualStyleBackColor = true;
            this.uxRecordThese.CheckedChanged += new System.EventHandler(this.uxRecordThese_CheckedChanged);
            // 
            // uxAddFromActivities
            // 
            resources.ApplyResources(this.uxAddFromActivities, "uxAddFromActivities");
            this.uxAddFromActivities.AutoEllipsis = true;
            this.uxAddFromActivities.Name = "uxAddFromActivities";
            this.uxAddFromActivities.TabStop = true;
            this.uxAddFromActivities.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxAddFromActivities_LinkClicked);
            // 
            // uxEditTokensControl
            // 
            this.uxEditTokensControl.AllowReordering = false;
            resources.ApplyResources(this.uxEditTokensControl, "uxEditTokensControl");
            this.uxEditTokensControl.AutoSizeHeight = false;
            this.uxEditTokensControl.Name = "uxEditTokensControl";
            this.uxEditTokensControl.ReadOnly = false;
            this.uxEditTokensControl.RightToLeftLayout = false;
            this.uxEditTokensControl.WrapEnterKeyNavigation = false;
            this.uxEditTokensControl.ItemAdded += new System.EventHandler(this.uxEditTokensControl_ItemAdded);
            this.uxEditTokensControl.ItemRemoved += new System.EventHandler(this.uxEditTokensControl_ItemRemoved);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxEditTokensControl);
            this.Controls.Add(this.uxAddFromActivities);
            this.Controls.Add(this.uxRecordThese);
            this.Controls.Add(this.uxRecordAllTokens);
            this.Name = "TrackTokenEditControlEx";
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private RadioButton uxRecordAllTokens;
        private RadioButton uxRecordThese;
        private LinkLabel uxAddFromActivities;
        private EditTokenControl uxEditTokensControl;
    }
}
