/*
 * A WinForms control edits one RoutingEmailOptions object in place. LoadOptions copies the name,
 * the initial wait (a duration or a specific date and time) and the repeat settings into the
 * fields while isLoading is set. After that, each field's change handler writes its value straight
 * back into that same object and raises ValueChanged. The four token inputs (repeat count, initial
 * frequency, date/time and repeat frequency) share one token filter and one proxy-token refresh
 * driven by Context, and they forward token customization, validation and dialog requests to this
 * control's own events. The email itself is edited in a modal EmailEditorDialog opened by
 * ConfigureSelectedSchedule, and its result is stored on OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.Activities.Escalation;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.Activities.Email.UI;

namespace Obnevio.Workflow.Activities.Routing.UI
{
    public partial class EmailScheduleControl : RtlUserControl, ITokenEditorHost
    {
        /// <summary>
        /// True while the constructor or LoadOptions fills the fields. Every change handler checks
        /// it so that programmatic assignments are not written back into options.
        /// </summary>
        bool isLoading = true;
        /// <summary>
        /// Directories handed to the email dialog. When this is null, ConfigureSelectedSchedule
        /// fetches them from Actions.ActivityActions each time the dialog opens.
        /// </summary>
        List<TrusteeDirectory> userProviders;

        /// <summary>
        /// Stored only so it can be passed on to EmailEditorDialog together with tokenFilter. The
        /// four schedule inputs use FilterToken instead.
        /// </summary>
        object tokenFilterState;
        Func<Token, object, bool> tokenFilter;
        /// <summary>
        /// Changing this through the Context property rebuilds the proxy tokens of all four inputs.
        /// </summary>
        ITypeDescriptorContext context;
        IServiceProvider provider;
        bool readOnly;
        /// <summary>
        /// The caller's options object is held by reference, so handlers change it directly. While
        /// it is null, no handler writes anything.
        /// </summary>
        private RoutingEmailOptions options;
        /// <summary>
        /// Disposed in Dispose when the control is disposed.
        /// </summary>
        private IContainer components;

        public EmailScheduleControl()
        {
            InitializeComponent();

            // Order matters: index 2 must be Days for the default selection below.
            uxInitialFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Minutes, Resources.TimerEventActivity_Minutes));
            uxInitialFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Hours, Resources.TimerEventActivity_Hours));
            uxInitialFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Days, Resources.TimerEventActivity_Days));

            // Default to days
            uxInitialFrequencyUnit.SelectedIndex = 2;

            // The same order with Weeks appended, so index 2 is still Days. Weeks is offered only
            // for the repeat interval, and SetInitialFrequencyToOptions has no branch for it.
            uxFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Minutes, Resources.TimerEventActivity_Minutes));
            uxFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Hours, Resources.TimerEventActivity_Hours));
            uxFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Days, Resources.TimerEventActivity_Days));
            uxFrequencyUnit.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Weeks, Resources.TimerEventActivity_Weeks));

            // Default to days
            uxFrequencyUnit.SelectedIndex = 2;

            //LFET-23628 - Update the repeat options fields when a count is entered
            uxRepeatCount.TextBox.TextChanged += uxRepeatCount_TextChanged;

            //Update options object when any of the fields change
            uxRepeatCount.ValueChanged += uxRepeatCount_ValueChanged;

            // These handlers write to options only after loading has finished, but they raise
            // ValueChanged in every case.
            uxInitialFrequency.ValueChanged += uxInitialFrequency_ValueChanged;

            uxFrequency.ValueChanged += uxFrequency_ValueChanged;

            uxNameFlowPanel.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Expand | FlowPanel.AutoResize.Shrink;

            // All four inputs send token-menu requests through CustomizeScheduleTokens, which
            // re-raises them as this control's CustomizeTokens event.
            uxRepeatCount.CustomizeTokens += CustomizeScheduleTokens;

            // Token validation in any input is forwarded to this control's ValidateToken, with
            // this control as the sender.
            uxRepeatCount.TextBox.ValidateToken += ValidateDialogToken;

            // The timer values must request proxy expressions on demand because we don't know whether they act as absolute durations or as URIs pointing to durations
            uxInitialFrequency.CustomizeTokens += CustomizeScheduleTokens;

            uxInitialFrequency.TextBox.ValidateToken += ValidateDialogToken;

            // The timer values must request proxy expressions on demand because we don't know whether they act as absolute durations or as URIs pointing to durations
            uxFrequency.CustomizeTokens += CustomizeScheduleTokens;

            uxFrequency.TextBox.ValidateToken += ValidateDialogToken;

            // Date/time edits are converted from local to invariant format before they are stored,
            // in uxDateTime_TextChanged.
            uxDateTimeContainer.ValueChanged += uxDateTime_TextChanged;

            uxDateTimeContainer.TextBox.ValidateToken += ValidateDialogToken;

            // The timer values must request proxy expressions on demand because we don't know whether they act as absolute durations or as URIs pointing to durations
            uxDateTimeContainer.CustomizeTokens += CustomizeScheduleTokens;

            ((TokenTextBox)this.uxDateTimeContainer.TextBox).FieldType = Obnevio.ComponentModel.FieldType.Date;
            ((TokenTextBox)this.uxDateTimeContainer.TextBox).RegEx = "##/##/#### ##:## ??";

            //LFET-38460 - Hide the Email remainder count token and modifier. 
            uxRepeatCount.TokenFilter = this.FilterToken;
            // The same FilterToken applies to every input, so tokens with the EmailRemainderCount
            // meta type never appear in any of them.
            uxInitialFrequency.TokenFilter = this.FilterToken;
            uxDateTimeContainer.TokenFilter = this.FilterToken;
            uxFrequency.TokenFilter = this.FilterToken;

            // From here on, user edits write through to options once LoadOptions has supplied one.
            isLoading = false;
        }

        /// <summary>
        /// Raised through OnShowTokenEditor when the email dialog asks for the token editor.
        /// </summary>
        public event EventHandler<ShowTokenEditorArgs> ShowTokenEditor;

        /// <summary>
        /// The accessors attach each subscriber directly to all four inputs, so this control keeps
        /// no handler list of its own. Removal must detach from the same four inputs.
        /// </summary>
        public event HandledEventHandler ShowTokenDialog
        {
            add
            {
                uxRepeatCount.ShowTokenDialogEvent += value;
                uxInitialFrequency.ShowTokenDialogEvent += value;
                uxDateTimeContainer.ShowTokenDialogEvent += value;
                uxFrequency.ShowTokenDialogEvent += value;
            }
            remove
            {
                uxInitialFrequency.ShowTokenDialogEvent -= value;
                uxFrequency.ShowTokenDialogEvent -= value;
                uxRepeatCount.ShowTokenDialogEvent -= value;
                uxDateTimeContainer.ShowTokenDialogEvent -= value;
            }
        }

        /// <summary>
        /// Raised by CustomizeScheduleTokens, with the originating input as sender, and by
        /// HandleCustomizeTokens for the email dialog.
        /// </summary>
        public event EventHandler<CustomizeTokensArgs> CustomizeTokens;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Fires after any field change, including the programmatic changes made during
        /// LoadOptions, because the handlers raise it outside their isLoading checks.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Only passed to EmailEditorDialog. The schedule inputs here are filtered by FilterToken.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Func<Token, object, bool> TokenFilter
        {
            get
            {
                return tokenFilter;
            }
            set
            {
                this.tokenFilter = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object TokenFilterUserState
        {
            get
            {
                return tokenFilterState;
            }
            set
            {
                this.tokenFilterState = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITypeDescriptorContext Context
        {
            get
            {
                return context;
            }
            set
            {
                // The equality check skips the clear-and-reparse work when the same context is
                // assigned again.
                if (context != value)
                {
                    context = value;
                    RefreshContext();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IServiceProvider Provider
        {
            get
            {
                return provider;
            }
            set
            {
                provider = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // The guard means that assigning the current value touches no child controls.
                if (readOnly != value)
                {
                    readOnly = value;

                    uxName.ReadOnly = readOnly;
                    // Only the button caption changes here. The dialog receives ReadOnly when
                    // ConfigureSelectedSchedule opens it.
                    uxConfigEmail.Text = readOnly ? CommonWorkflowSR.Buttons.ViewButtonDialog : CommonWorkflowSR.Buttons.EditButtonDialog;
                    uxRepeat.Enabled = !readOnly;
                    uxRepeatCount.ReadOnly = readOnly;
                    uxUseDuration.Enabled = !readOnly;
                    uxInitialFrequency.ReadOnly = readOnly;
                    uxInitialFrequencyUnit.Enabled = !readOnly;
                    uxInitialWeekendAware.Enabled = !readOnly;
                    uxUseDate.Enabled = !readOnly;
                    uxDateTimeContainer.ReadOnly = readOnly;
                    uxFrequency.ReadOnly = readOnly;
                    uxFrequencyUnit.Enabled = !readOnly;
                    uxWeekendAware.Enabled = !readOnly;
                }
            }
        }

        public List<TrusteeDirectory> UserProviders
        {
            get
            {
                return userProviders;
            }
            set
            {
                userProviders = value;
            }
        }

        /// <summary>
        /// Tokens are cleared first, so those from an earlier proxy are gone even when the new
        /// Instance is not an IActivityProxyEx and nothing is set below.
        /// </summary>
        public void RefreshContext()
        {
            uxRepeatCount.ClearProxyTokens();
            uxInitialFrequency.ClearProxyTokens();
            uxDateTimeContainer.ClearProxyTokens();
            uxFrequency.ClearProxyTokens();
            if (this.Context != null && this.Context.Instance is IActivityProxyEx)
            {
                IActivityProxyEx proxy = (IActivityProxyEx)this.Context.Instance;

                // The repeat count accepts escalation-count, string and numeric tokens.
                uxRepeatCount.SetProxyTokens(proxy, TokenMetaTypes.EscalationCount | TokenMetaTypes.String | TokenMetaTypes.Numeric);

                // The three timer inputs all get the same pair of meta-type masks.
                uxInitialFrequency.SetProxyTokens(proxy, TokenMetaTypes.String | TokenMetaTypes.Duration, TokenMetaTypes.Duration | TokenMetaTypes.Numeric);

                uxDateTimeContainer.SetProxyTokens(proxy, TokenMetaTypes.String | TokenMetaTypes.Duration, TokenMetaTypes.Duration | TokenMetaTypes.Numeric);

                uxFrequency.SetProxyTokens(proxy, TokenMetaTypes.String | TokenMetaTypes.Duration, TokenMetaTypes.Duration | TokenMetaTypes.Numeric);
            }

            // Force re-parse
            uxRepeatCount.TextBox.ReparseTokens();
            // Re-parsing makes text that is already in the inputs resolve against the new token
            // set.
            uxInitialFrequency.TextBox.ReparseTokens();
            uxDateTimeContainer.TextBox.ReparseTokens();
            uxFrequency.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Returns false, which hides the token, only for tokens that carry the EmailRemainderCount
        /// custom meta type. Every other token stays visible.
        /// </summary>
        public bool FilterToken(Token token, object state)
        {
            //Hide the Email remainder count token.
            return !token.HasCustomMetaType("EmailRemainderCount");
        }

        /// <summary>
        /// Keeps a reference, not a copy. With null, only the name, the repeat box and the repeat
        /// count are reset, and every other field keeps its previous content.
        /// </summary>
        public void LoadOptions(RoutingEmailOptions options)
        {
            // Prevent feedback events while loading
            this.isLoading = true;
            this.options = options;
            if (this.options != null)
            {
                uxName.Text = this.options.Name;
                uxRepeat.Checked = this.options.ActiveSchedule;
                uxUseDate.Checked = this.options.TimerOptions.InitialWait.UseSpecificDateTime;
                // Both option buttons are set explicitly, so exactly one of them is checked
                // whatever the earlier state was.
                uxUseDuration.Checked = !this.options.TimerOptions.InitialWait.UseSpecificDateTime;
                string specifiedDateTime = this.options.TimerOptions.InitialWait.SpecifiedDateTime;
                // Stored values use invariant format and are shown in local format. When parsing
                // fails, the raw stored text, such as a token expression, is shown unchanged.
                if (!string.IsNullOrWhiteSpace(specifiedDateTime))
                {
                    // Convert to local time!
                    CurrentCultureDateTime parser = new CurrentCultureDateTime(specifiedDateTime, true, true);
                    if (parser.ConversionSuccessful)
                    {
                        specifiedDateTime = parser.LocalValue;
                    }
                }
                uxDateTimeContainer.TextBox.FieldValue = specifiedDateTime;
                string initialFrequency;
                UnitsOfTime initialFrequencyUnits;
                // GetInitialWait reduces the stored wait to one value and one unit for the two
                // initial-wait inputs.
                this.options.GetInitialWait(out initialFrequency, out initialFrequencyUnits);
                this.uxInitialFrequency.Value = initialFrequency;
                // A linear search by unit. If no item matches, the earlier selection stays.
                // Because isLoading is true, the SelectedIndexChanged that follows does not write
                // back.
                foreach (Display<UnitsOfTime> item in uxInitialFrequencyUnit.Items)
                {
                    if (initialFrequencyUnits == item.Value)
                    {
                        uxInitialFrequencyUnit.SelectedItem = item;
                    }
                }

                uxInitialWeekendAware.Checked = this.options.TimerOptions.InitialWait.ExcludeWeekendsAndHolidays;
                uxRepeat.Checked = this.options.TimerOptions.RepeatOptions.RetryMultipleTimes;
                // MaximumExecutionCount is a string, so it can hold a token as well as a number.
                uxRepeatCount.Value = this.options.TimerOptions.RepeatOptions.MaximumExecutionCount;

                uxFrequency.Value = this.options.TimerOptions.RepeatOptions.WaitTime;
                foreach (Display<UnitsOfTime> item in uxFrequencyUnit.Items)
                {
                    if (this.options.TimerOptions.RepeatOptions.WaitTimeUnit == item.Value)
                    {
                        uxFrequencyUnit.SelectedItem = item;
                    }
                }
                uxWeekendAware.Checked = this.options.TimerOptions.RepeatOptions.ExcludeWeekendsAndHolidays;
            }
            else
            {
                uxName.Text = string.Empty;
                uxRepeat.Checked = false;
                // An empty form starts with a count of one.
                uxRepeatCount.Value = 1.ToString();
            }

            // Only after this point do field edits write into options.
            isLoading = false;
        }

        protected virtual void OnShowTokenEditor(ShowTokenEditorArgs args)
        {
            // Plain raise helper. Nothing happens when nobody has subscribed.
            if (ShowTokenEditor != null)
                ShowTokenEditor(this, args);
        }

        protected virtual void OnCustomizeTokens(CustomizeTokensArgs args)
        {
            if (CustomizeTokens != null)
                CustomizeTokens(this, args);
        }

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        private void ValidateDialogToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // Re-raised with this control as the sender, so subscribers never see the inner text
            // box or the dialog.
            if (ValidateToken != null)
                ValidateToken(this, e);
        }

        /// <summary>
        /// <br>2021-02-05: LFET-38460 - Updated code to also update options.ActiveSchedule field.</br>
        /// </summary>
        private void HandleRepeatCheckedChanged(object sender, EventArgs e)
        {
            // ActiveSchedule and RetryMultipleTimes both follow the checkbox, which keeps the two
            // flags in step.
            if (!isLoading && options != null)
            {
                options.ActiveSchedule = uxRepeat.Checked;
                options.TimerOptions.RepeatOptions.RetryMultipleTimes = uxRepeat.Checked;                
            }

            // This runs even while loading, so the count field always matches the checkbox.
            uxRepeatCount.Enabled = this.uxRepeat.Checked;

            // Panel visibility depends on both the checkbox and the count, so it is recomputed
            // here as well as on count edits.
            UpdateControlStates();
            OnValueChanged();
        }

        private void HandleCustomizeTokens(object sender, CustomizeTokensArgs e)
        {
            this.OnCustomizeTokens(e);
        }

        private void CustomizeScheduleTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Handled is set only when a subscriber exists; otherwise it is left as the input set
            // it.
            if (CustomizeTokens != null)
            {
                // The request's TokenCollection is wrapped, with the sending input as the menu
                // control, so an outside handler can adjust the tokens offered.
                CustomizeTokensArgs cArgs = new CustomizeTokensArgs(sender as ControlWithTokensMenu, e.Value);
                CustomizeTokens(sender, cArgs);
                e.Handled = true;
            }
        }

        /// <summary>
        /// <br>2015-01-30: LFET-21745 - Updated code to only fire when the name contents have changed.</br>
        /// </summary>
        private void HandleEmailNameChanged(object sender, EventArgs e)
        {
            // The comparison avoids a redundant assignment when the text already matches the
            // stored name.
            if (!isLoading && options != null && options.Name != uxName.Text)
            {
                options.Name = uxName.Text;
            }

            OnValueChanged();
        }

        private void HandleConfigEmail(object sender, EventArgs e)
        {
            ConfigureSelectedSchedule();
        }

        private IEnumerable<TrusteeDirectory> GetDirectoryCollection(bool synchronize = true)
        {
            return Actions.ActivityActions.GetTrusteeDirectories();
        }

        /// <returns>DialogResult</returns>
        internal DialogResult ConfigureSelectedSchedule()
        {
            try
            {
                // A list that has been supplied is reused. Otherwise the directories are fetched
                // fresh on every call.
                List<TrusteeDirectory> availableDirectories = UserProviders;

                if (UserProviders == null)
                {
                    availableDirectories = new List<TrusteeDirectory>(Actions.ActivityActions.GetTrusteeDirectories());
                }

                using (EmailEditorDialog dlg = new EmailEditorDialog(Context, Provider, availableDirectories, HandleCustomizeTokens, TokenFilter, TokenFilterUserState))
                {
                    dlg.ReadOnly = this.ReadOnly;
                    // A new Email is created only when none is set. Otherwise the existing
                    // instance is what the dialog receives.
                    Email.Email emailCopy = options.Email == null ? new Email.Email() : options.Email;
                    
                    // Sync name that was updated on this section
                    if (emailCopy.Subject == string.Empty) emailCopy.Subject = options.Name; 
                    dlg.EditedEmail = emailCopy;
                    dlg.DisplayAdvancedButton = true;
                    dlg.ValidateToken += ValidateDialogToken;

                    dlg.ShowTokenEditor += (sender2, args) => { OnShowTokenEditor(args); };
                    // Only OK stores the edited email and notifies listeners. Any other result is
                    // returned without storing it.
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        options.Email = dlg.EditedEmail;
                        
                        // LFET-21745 - Refresh our names
                        uxName.Text = options.Name;

                        OnValueChanged();
                    }

                    return dlg.DialogResult;
                }
            }
            catch(Exception ex)
            {
                // Any exception is shown in a ShortErrorDialog and reported to the caller as
                // DialogResult.Abort.
                ShortErrorDialog.ShowDialog(ex, this);
                return DialogResult.Abort;
            }
        }

        /// <summary>
        /// <br>2015-01-30: LFET-21567 - Added the ability to set focus & all text selected - since we have the ability. Fits into
        ///             the Worklflow Designer layout style.</br>
        /// </summary>
        internal void SelectNameProperty()
        {
            // Selecting before focusing means that typing replaces the whole name.
            this.uxName.SelectAll();
            this.uxName.Focus();
        }

        private void uxUseDate_CheckedChanged(object sender, EventArgs e)
        {
            // Toggle other button automatically
            if (!isLoading && options != null)
                options.TimerOptions.InitialWait.UseSpecificDateTime = uxUseDate.Checked;
            uxDateTimeContainer.Enabled = uxUseDate.Checked;
            OnValueChanged();
        }

        private void uxUseDuration_CheckedChanged(object sender, EventArgs e)
        {
            // Toggle other button automatically
            uxInitialFrequency.Enabled = uxUseDuration.Checked;
            uxInitialFrequencyUnit.Enabled = uxUseDuration.Checked;
            uxInitialWeekendAware.Enabled = uxUseDuration.Checked;
            OnValueChanged();
        }
        
        private void uxRepeatCount_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so the panels react before the count value is committed.
            UpdateControlStates();
        }

        private void UpdateControlStates()
        {
            // The initial-wait panel depends on the repeat checkbox alone.
            this.uxRepeatInitialOptions.Visible = this.uxRepeat.Checked;

            int repeatCount = 0;
            // Example: with the box checked and "3" typed, both panels show. With "1", the
            // retry-delay panel hides. With token text that does not parse, the panel shows,
            // because the count is unknown.
            if (!string.IsNullOrEmpty(uxRepeatCount.Value) && int.TryParse(uxRepeatCount.Value, out repeatCount))
            {
                // LFET-23299 - Allow configuration of the email retry delay time, since canceled by parent presence is handled properly now too for Email
                this.uxRepeatOptions.Visible = this.uxRepeat.Checked && repeatCount >= 2;
            }
            else
            {
                uxRepeatOptions.Visible = this.uxRepeat.Checked;
            }
        }

        private void UpdateLayout()
        {

        }

        #region AutoResize

        /// <summary>
        /// <br>LFET-21435: Update the fields for an auto-resize</br> 
        /// </summary>
        private void uxNameLabel_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// <br>LFET-21435: Updateis the fields for an auto-resize</br> 
        /// </summary>
        private void uxConfigEmail_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        #region Unused
        private void uxUseDuration_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        private void uxUseDate_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }
        #endregion

        #endregion //AutoResize

        private void uxRepeatCount_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Call this last after all the others have been set correctly to prevent a feedback loop
            if (!isLoading && options != null) options.TimerOptions.RepeatOptions.MaximumExecutionCount = uxRepeatCount.Value;
            OnValueChanged();
        }

        private void uxFrequencyUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isLoading && options != null)
            {
                // The selected item is always a Display<UnitsOfTime> because the constructor fills
                // the list only with those.
                options.TimerOptions.RepeatOptions.WaitTimeUnit = ((Display<UnitsOfTime>)uxFrequencyUnit.SelectedItem).Value;
            }

            OnValueChanged();
        }

        private void uxInitialFrequencyUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isLoading && options != null)
            {
                // A unit change rewrites all three wait components, not only the unit.
                SetInitialFrequencyToOptions();                
            }

            OnValueChanged();
        }

        private void uxInitialWeekendAware_CheckedChanged(object sender, EventArgs e)
        {
            // Call this last after all the others have been set correctly to prevent a feedback loop
            if (!isLoading && options != null) options.TimerOptions.InitialWait.ExcludeWeekendsAndHolidays = uxInitialWeekendAware.Checked;
            OnValueChanged();
        }

        private void uxWeekendAware_CheckedChanged(object sender, EventArgs e)
        {
            if (!isLoading && options != null)
            {
                // Updates only the repeat interval's weekend flag, separately from the initial
                // wait's.
                options.TimerOptions.RepeatOptions.ExcludeWeekendsAndHolidays = uxWeekendAware.Checked;
            }

            OnValueChanged();
        }

        private void uxInitialFrequency_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Call this last after all the others have been set correctly to prevent a feedback loop
            if (!isLoading && options != null) SetInitialFrequencyToOptions();
            OnValueChanged();
        }

        private void uxFrequency_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Call this last after all the others have been set correctly to prevent a feedback loop
            if (!isLoading && options != null) options.TimerOptions.RepeatOptions.WaitTime = uxFrequency.Value;
            OnValueChanged();
        }

        private void uxDateTime_TextChanged(object sender, EventArgs e)
        {
            if (!isLoading && options != null)
            {
                // Convert from local time to invariant time
                string invariantValueText = uxDateTimeContainer.TextBox.FieldValue;

                InvariantCultureDateTime parser = new InvariantCultureDateTime(invariantValueText, true, true);
                // On a parse failure, the raw text is stored unchanged, so token expressions pass
                // through.
                if (parser.ConversionSuccessful)
                {
                    invariantValueText = parser.InvariantValue;
                }

                options.TimerOptions.InitialWait.SpecifiedDateTime = invariantValueText;
            }
            OnValueChanged();
        }

        private void uxDateTime_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // Date/time tokens resolve against every token the container holds.
            e.Tokens = uxDateTimeContainer.AllTokens;
        }


        private void SetInitialFrequencyToOptions()
        {
            // Example: "5" with Hours stores Days "0", Hours "5" and Minutes "0". Exactly one
            // component carries the value, and it is stored as text so that it can be a token.
            UnitsOfTime unit = ((Display<UnitsOfTime>)uxInitialFrequencyUnit.SelectedItem).Value;
            if (unit == UnitsOfTime.Days)
            {
                options.TimerOptions.InitialWait.Days = (uxInitialFrequency.Value);
                options.TimerOptions.InitialWait.Minutes = (0.ToString());
                options.TimerOptions.InitialWait.Hours = (0.ToString());
            }
            else if (unit == UnitsOfTime.Hours)
            {
                options.TimerOptions.InitialWait.Days = (0.ToString());
                options.TimerOptions.InitialWait.Hours = (uxInitialFrequency.Value);
                options.TimerOptions.InitialWait.Minutes = (0.ToString());
            }
            else if (unit == UnitsOfTime.Minutes)
            {
                options.TimerOptions.InitialWait.Days = (0.ToString());
                options.TimerOptions.InitialWait.Hours = (0.ToString());
                options.TimerOptions.InitialWait.Minutes = (uxInitialFrequency.Value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components, then lets the base class release the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
