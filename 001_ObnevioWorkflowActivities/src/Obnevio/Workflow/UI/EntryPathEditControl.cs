/*
 * Edits an EntryPath value in an edit panel. A token text box holds the path, three radio buttons
 * pick the folder validation mode, and a browse button opens a folder browser when a connection
 * profile can be found. Load copies the bound value into the controls with the loading flag
 * raised, so their change handlers do not write back while the controls are being filled. Every
 * user change then goes through Save, which builds a fresh EntryPath and replaces Value only when
 * it differs. GetConnectionProfile first asks subscribers of RequestConnectionProfile and falls
 * back to the edited instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.UI
{
    public class EntryPathEditControl : EditPanelControlBase
    {
        /// <summary>
        /// True only while Load fills the controls. The token box and radio handlers check it so
        /// that filling the controls does not trigger Save.
        /// </summary>
        bool loading;

        IContainer components;
        Button uxBrowseButton;
        TokenTextboxWithMenu uxTokenBox;
        Label uxLabel;
        RadioButton uxValidationCreate;
        RadioButton uxValidationTerminate;
        RadioButton uxValidationWarning;

        public EntryPathEditControl()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent because uxTokenBox is created there.
            uxTokenBox.ValueChanged += new EventHandler<Obnevio.ChangedEventArgs<string>>(HandleTokenBoxValueChanged);
        }

        /// <summary>
        /// Occurs when this control intends to use the connection profile from the containing UI and needs confirmation that a valid profile is available.
        /// </summary>
        public event EventHandler<Obnevio.RequestEventArgs<Obnevio.Connection.ConnectionProfile>> RequestConnectionProfile;

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                // The controls are updated only on a real change. The browse button also needs a
                // connection profile, so read-only off alone does not enable it.
                if (base.ReadOnly != value)
                {
                    base.ReadOnly = value;

                    uxBrowseButton.Enabled = !ReadOnly && GetConnectionProfile() != null;
                    uxTokenBox.ReadOnly = ReadOnly;
                    uxValidationCreate.Enabled = !ReadOnly;
                    uxValidationTerminate.Enabled = !ReadOnly;
                    uxValidationWarning.Enabled = !ReadOnly;
                }
            }
        }

        protected IActivityProxyEx CurrentActivity
        {
            get
            {
                return Context == null ? null : Context.Instance as IActivityProxyEx;
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
            // Tokens are cleared first so that a context that is not an activity proxy leaves no
            // tokens from the previous context. Reparsing afterwards re-resolves the existing text
            // against the new token set.
            uxTokenBox.ClearProxyTokens();
            if (this.Context != null && this.Context.Instance is IActivityProxyEx)
            {
                uxTokenBox.SetProxyTokens((IActivityProxyEx)this.Context.Instance);
            }
            uxTokenBox.TextBox.ReparseTokens();
        }

        public override void EditProperty()
        {
            uxTokenBox.TextBox.SelectAll();
            uxTokenBox.Select();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

                // The profile is looked up again on every context change because both the event
                // answer and the fallback depend on Context.
                var connectionProfile = GetConnectionProfile();
                RefreshContext();
                uxBrowseButton.Enabled = !ReadOnly && connectionProfile != null;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // The controls are reloaded from the new value before the base class handles the
            // change.
            Load();
            base.OnValueChanged(e);
        }

        public override void Load()
        {
            loading = true;
            try
            {
                string path = string.Empty;
                EntryPath entryPath = this.Value as EntryPath;
                if (entryPath != null)
                {
                    path = entryPath.Path;
                    // A value not covered by these cases, or a null EntryPath, leaves the radio
                    // buttons as they were.
                    switch (entryPath.ValidateFolderStructure)
                    {
                        case EntryPathValidation.CreateIt:
                            uxValidationCreate.Checked = true;
                            break;
                        case EntryPathValidation.CreateAndReport:
                            uxValidationWarning.Checked = true;
                            break;
                        case EntryPathValidation.Abort:
                            uxValidationTerminate.Checked = true;
                            break;
                    }
                }
                uxTokenBox.Value = path;
                // An empty path marks the control invalid but is still shown, for example a new
                // EntryPath with no path set.
                this.IsValid = !string.IsNullOrEmpty(path);
            }
            finally
            {
                loading = false;
            }
        }

        public override void Save()
        {
            EntryPath newValue = new EntryPath();
            newValue.Path = uxTokenBox.Value;
            // Radio buttons are checked in the order warning, then terminate. Anything else,
            // including no button checked, falls back to CreateIt.
            if (uxValidationWarning.Checked)
            {
                newValue.ValidateFolderStructure = EntryPathValidation.CreateAndReport;
            }
            else if (uxValidationTerminate.Checked)
            {
                newValue.ValidateFolderStructure = EntryPathValidation.Abort;
            }
            else
            {
                newValue.ValidateFolderStructure = EntryPathValidation.CreateIt;
            }
            this.IsValid = !string.IsNullOrEmpty(uxTokenBox.Value);

            EntryPath currentValue = this.Value as EntryPath;
            // Comparing with the current value keeps an edit that changes nothing from replacing
            // Value.
            if (!newValue.Equals(currentValue))
            {
                this.Value = newValue;
            }
        }

        protected virtual Obnevio.Connection.ConnectionProfile GetConnectionProfile()
        {
            var args = new Obnevio.RequestEventArgs<Obnevio.Connection.ConnectionProfile>();
            if (RequestConnectionProfile != null)
            {
                RequestConnectionProfile.Invoke(this, args);
            }

            // A subscriber's answer is used only when it both set Handled and supplied a non-null
            // profile. Otherwise the fallback applies.
            if (args.Value != null && args.Handled)
            {
                return args.Value;
            }

            // Default behavior uses the connection profile of the item currently being edited.
            if (this.Context != null && this.Context.Instance is IConnectionProfile)
            {
                return ((IConnectionProfile)this.Context.Instance).ConnectionProfile;
            }
            return null;
        }

        void HandleTokenBoxValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            if (!loading)
            {
                this.Save();
            }
        }

        void HandleBrowseButtonClicked(object sender, EventArgs e)
        {
            var path = Actions.ActivityActions.ShowFolderBrowser(GetConnectionProfile(), uxTokenBox.Value, this, CurrentActivity, false);
            // A null result or an unchanged path leaves the value alone. Otherwise Save runs
            // directly, because a programmatic change of the token box may also raise
            // ValueChanged.
            if (path != null && path != uxTokenBox.Value)
            {
                uxTokenBox.Value = path;
                this.Save();
            }
        }

        void HandleValidationChecked(object sender, EventArgs e)
        {
            if (!loading)
            {
                RadioButton radioButton = (RadioButton)sender;
                // CheckedChanged fires on both the button being cleared and the button being set.
                // Saving only for the checked one gives one Save per switch.
                if (radioButton.Checked)
                {
                    this.Save();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// uxValidationCreate starts checked, matching the CreateIt fallback in Save.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EntryPathEditControl));
            this.uxBrowseButton = new Button();
            this.uxTokenBox = new TokenTextboxWithMenu();
            this.uxLabel = new Label();
            this.uxValidationCreate = new RadioButton();
            this.uxValidationTerminate = new RadioButton();
            this.uxValidationWarning = new RadioButton();
            this.SuspendLayout();
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new EventHandler(this.HandleBrowseButtonClicked);
            // 
            // uxTokenBox
            // 
            resources.ApplyResources(this.uxTokenBox, "uxTokenBox");
            this.uxTokenBox.BackColor = System.Drawing.Color.Transparent;
            this.uxTokenBox.CacheTokensForTextBox = false;
            this.uxTokenBox.Name = "uxTokenBox";
            this.uxTokenBox.RightToLeftLayout = false;
            this.uxTokenBox.ShowTokenDialogItem = true;
            this.uxTokenBox.SupportsGoToDefinition = false;
            this.uxTokenBox.SupportsTokenEditor = true;
            // 
            // uxLabel
            // 
            this.uxLabel.AutoEllipsis = true;
            resources.ApplyResources(this.uxLabel, "uxLabel");
            this.uxLabel.Name = "uxLabel";
            // 
            // uxValidationCreate
            // 
            resources.ApplyResources(this.uxValidationCreate, "uxValidationCreate");
            this.uxValidationCreate.Checked = true;
            this.uxValidationCreate.Name = "uxValidationCreate";
            this.uxValidationCreate.TabStop = true;
            this.uxValidationCreate.UseVisualStyleBackColor = true;
            this.uxValidationCreate.CheckedChanged += new EventHandler(this.HandleValidationChecked);
            // 
            // uxValidationTerminate
            // 
            resources.ApplyResources(this.uxValidationTerminate, "uxValidationTerminate");
            this.uxValidationTerminate.Name = "uxValidationTerminate";
            this.uxValidationTerminate.UseVisualStyleBackColor = true;
            this.uxValidationTerminate.CheckedChanged += new EventHandler(this.HandleValidationChecked);
            // 
            // uxValidationWarning
            // 
            resources.ApplyResources(this.uxValidationWarning, "uxValidationWarning");
            this.uxValidationWarning.AutoEllipsis = true;
            this.uxValidationWarning.Name = "uxValidationWarning";
            this.uxValidationWarning.UseVisualStyleBackColor = true;
            this.uxValidationWarning.CheckedChanged += new EventHandler(this.HandleValidationChecked);
            // 
            // EntryPathEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxValidationWarning);
            this.Controls.Add(this.uxValidationTerminate);
            this.Controls.Add(this.uxValidationCreate);
            this.Controls.Add(this.uxLabel);
            this.Controls.Add(this.uxTokenBox);
            this.Controls.Add(this.uxBrowseButton);
            this.MinimumSize = new System.Drawing.Size(124, 20);
            this.Name = "EntryPathEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
