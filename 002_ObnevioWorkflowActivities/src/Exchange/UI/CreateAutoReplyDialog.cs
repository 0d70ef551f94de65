/*
 * Builds the dialog that edits the options of an automatic-reply activity and turns them back into
 * a CreateAutoReplyOptions object. The constructor takes the activity from the designer context,
 * loads the given options into the controls with OptionsToDialogFields, attaches the activity's
 * tokens to the four token text boxes, and then runs the two refresh passes. RefreshConfigUi
 * covers the on/off and schedule controls, and RefreshMessageUi covers the reply text. Each pass
 * ends in a validation step that sets ValidationError on the token containers, and RefreshOkState
 * then enables OK only while those containers report valid. Checkbox, radio and text-change
 * handlers re-run the refresh or validation step their control affects. DialogFieldsToOptions
 * reads the result back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    /// <summary>
    /// Create/Modify a CreateAutoReply activity
    /// </summary>
    public partial class CreateAutoReplyDialog : AbstractDialogForm
    {
        /// <summary>
        /// Shared by every instance of the dialog in the process and created lazily by the
        /// CalendarMenu and CalendarMenuItem properties, so both calendar buttons use one
        /// drop-down.
        /// </summary>
        private static ContextMenuStrip calendarMenu;
        private static ToolStripCalendar calendarMenuItem;

        /// <summary>
        /// The order matters. The activity context is stored first so RefreshContext can use it.
        /// Options are loaded before the start/end TextChanged handlers are attached, so loading
        /// does not run date validation half-way. The refresh calls at the end then validate the
        /// loaded state once.
        /// </summary>
        public CreateAutoReplyDialog(ITypeDescriptorContext context, CreateAutoReplyOptions options)
        {
            //// Get activity context
            ActivityContext = (Obnevio.Workflow.ComponentModel.IActivityProxyEx)context.Instance;

            // Required for Windows Form Designer support
            this.InitializeComponent();

            // Creates the enable/disable radios and fills all fields from the options; those
            // radios must exist before RefreshConfigUi reads them.
            this.InitComponent(options);

            this.uxStartTimeTextBox.TextChanged += StartDateTimeTextBox_TextChanged;
            this.uxEndTimeTextBox.TextChanged += EndDateTimeTextBox_TextChanged;

            // Tokens are attached and reparsed before the refresh passes, so each text box
            // reparses its text against the activity's current token set before any validation
            // runs.
            this.RefreshContext(this.ActivityContext);
            this.RefreshConfigUi(this.ReadOnly);
            this.RefreshMessageUi(this.ReadOnly);
        }

        private static ToolStripCalendar CalendarMenuItem
        {
            get { return calendarMenuItem ?? (calendarMenuItem = new ToolStripCalendar()); }
        }

        /// <summary>
        /// Builds the menu on first use and puts the single calendar item in it; later calls return
        /// the same menu.
        /// </summary>
        private static ContextMenuStrip CalendarMenu
        {
            get
            {
                if (calendarMenu == null)
                {
                    calendarMenu = new ThemedContextMenuStrip { ShowImageMargin = false };
                    calendarMenu.Items.Add(CalendarMenuItem);
                }

                return calendarMenu;
            }
        }

        private Obnevio.Workflow.ComponentModel.IActivityProxyEx ActivityContext { get; set; }
        private string StartTimeText { get { return this.uxStartTimeTextBox.Text; } }
        private string EndTimeText { get { return this.uxEndTimeTextBox.Text; } }

        /// <summary>
        /// Builds new options from the current control state. The two overwrite checkboxes are
        /// stored inverted, so a checked box yields OverwriteDuration or OverwriteMessage false;
        /// OptionsToDialogFields applies the same inversion when loading.
        /// </summary>
        public CreateAutoReplyOptions DialogFieldsToOptions()
        {

            return new CreateAutoReplyOptions
            {
                AutoReplyState = CreateAutoReplyOptions.GetAutoReplyState(this.uxEnableRadio.Checked, this.uxDurationCheckBox.Checked),
                OverwriteDuration = !this.uxTimeOverwriteCheckBox.Checked,
                StartDateTime = this.StartTimeText,
                EndDateTime = this.EndTimeText,
                OverwriteMessage = !this.uxMsgOverwriteCheckBox.Checked,
                ExternalAudience = CreateAutoReplyOptions.GetExternalAudience(this.uxEnableExternalCheckBox.Checked, this.uxAllExternalAudienceRadio.Checked),
                InternalReply = this.uxInsideTextBox.Text,
                ExternalReply = this.uxOutsideTextBox.Text
            };
        }

        /// <summary>
        /// A change of read-only mode re-runs both refresh passes, so enabling, token buttons and
        /// warnings follow the new mode.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.RefreshConfigUi(this.ReadOnly);
            this.RefreshMessageUi(this.ReadOnly);
        }

        /// <summary>
        /// Token lists on the date containers are cleared first so a null activity leaves them
        /// empty rather than stale; every text box then reparses its text against whatever tokens
        /// are now set.
        /// </summary>
        private void RefreshContext(Obnevio.Workflow.ComponentModel.IActivityProxyEx activity)
        {
            this.uxStartDateTimeContainer.ClearProxyTokens();
            this.uxEndDateTimeContainer.ClearProxyTokens();

            if (activity != null)
            {
                this.uxStartDateTimeContainer.SetProxyTokens(activity);
                this.uxEndDateTimeContainer.SetProxyTokens(activity);

                this.uxInsideControlWithTokensMenu.SetProxyTokens(activity, null, null);
                this.uxOutsideControlWithTokensMenu.SetProxyTokens(activity, null, null);
            } // if

            this.uxStartTimeTextBox.ReparseTokens();
            this.uxEndTimeTextBox.ReparseTokens();
            this.uxInsideTextBox.ReparseTokens();
            this.uxOutsideTextBox.ReparseTokens();
        }

        /// <summary>
        /// The schedule inputs depend on both the enable radio and the duration checkbox. The date
        /// containers and text boxes ignore readOnly for Enabled and use ReadOnly plus a hidden
        /// token button instead, while the calendar buttons and overwrite checkbox are disabled
        /// outright in read-only mode.
        /// </summary>
        private void RefreshConfigUi(bool readOnly)
        {
            this.uxEnableRadio.Enabled = !readOnly;
            this.uxDisableRadio.Enabled = !readOnly;
            this.uxDurationCheckBox.Enabled = this.uxEnableRadio.Checked && !readOnly;
            this.uxTimeOverwriteCheckBox.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked && !readOnly;
            this.uxStartDateTimeContainer.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked;
            this.uxEndDateTimeContainer.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked;
            this.uxStartDateTimeContainer.ShowTokenButton = !readOnly;
            this.uxEndDateTimeContainer.ShowTokenButton = !readOnly;
            this.uxStartTimeTextBox.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked;
            this.uxEndTimeTextBox.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked;
            this.uxStartTimeTextBox.ReadOnly = readOnly;
            this.uxEndTimeTextBox.ReadOnly = readOnly;
            this.uxStartCalendarButton.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked && !readOnly;
            this.uxEndCalendarButton.Enabled = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked && !readOnly;
            this.UpdateDateTimeWarning(readOnly);
        } // RefreshConfigUi()

        /// <summary>
        /// External-audience controls and the external reply require both the enable radio and the
        /// external checkbox; the internal reply only requires the enable radio.
        /// </summary>
        private void RefreshMessageUi(bool readOnly)
        {
            this.uxMsgOverwriteCheckBox.Enabled = this.uxEnableRadio.Checked && !readOnly;
            this.uxEnableExternalCheckBox.Enabled = this.uxEnableRadio.Checked && !readOnly;
            this.uxAllExternalAudienceRadio.Enabled = this.uxEnableRadio.Checked && this.uxEnableExternalCheckBox.Checked && !readOnly;
            this.uxContactsOnlyRadio.Enabled = this.uxEnableRadio.Checked && this.uxEnableExternalCheckBox.Checked && !readOnly;
            this.uxMsgTabControl.Enabled = this.uxEnableRadio.Checked;
            this.uxOutsideControlWithTokensMenu.Enabled = this.uxEnableRadio.Checked && this.uxEnableExternalCheckBox.Checked;
            this.uxInsideControlWithTokensMenu.Enabled = this.uxEnableRadio.Checked;
            this.uxOutsideControlWithTokensMenu.ShowTokenButton = !readOnly;
            this.uxInsideControlWithTokensMenu.ShowTokenButton = !readOnly;
            this.uxOutsideTextBox.Enabled = this.uxEnableRadio.Checked && this.uxEnableExternalCheckBox.Checked;
            this.uxInsideTextBox.Enabled = this.uxEnableRadio.Checked;
            this.uxOutsideTextBox.ReadOnly = readOnly;
            this.uxInsideTextBox.ReadOnly = readOnly;
            this.UpdateMessageWarning(readOnly);
        } // RefreshMessageUi()

        /// <summary>
        /// Flags the external reply as empty only when replies are enabled, the dialog is editable,
        /// external replies are on, the message overwrite box is unchecked and the external text is
        /// blank or whitespace. Example: external checked, overwrite unchecked, text "  " gives the
        /// EmptyExternalMessage error.
        /// </summary>
        private void UpdateMessageWarning(bool readOnly)
        {
            if (this.uxEnableRadio.Checked && !readOnly && this.uxEnableExternalCheckBox.Checked && !this.uxMsgOverwriteCheckBox.Checked && string.IsNullOrWhiteSpace(this.uxOutsideTextBox.Text))
            {
                this.uxOutsideControlWithTokensMenu.ValidationError = Obnevio.Workflow.Resources.EmptyExternalMessage;
            }
            else
            {
                this.uxOutsideControlWithTokensMenu.ValidationError = string.Empty;
            }

            this.RefreshOkState();
        } // UpdateMessageWarning()

        /// <summary>
        /// All checks apply only while replies are on, a schedule is chosen and the dialog is
        /// editable; otherwise both date containers are cleared. Text that contains tokens is not
        /// required to parse, since its value is only known when the tokens resolve.
        /// </summary>
        private void UpdateDateTimeWarning(bool readOnly)
        {
            bool shouldUpdateDateTime = this.uxEnableRadio.Checked && this.uxDurationCheckBox.Checked && !readOnly;
            string startDateTimeText = this.StartTimeText, endDateTimeText = this.EndTimeText;
            DateTime parsedStartDateTime, parsedEndDateTime;
            bool parsedStartSuccess = DateTime.TryParse(startDateTimeText, out parsedStartDateTime),
                    hasStartToken = TokenParser.HasTokens(startDateTimeText),
                    parsedEndSuccess = DateTime.TryParse(endDateTimeText, out parsedEndDateTime),
                    hasEndToken = TokenParser.HasTokens(endDateTimeText),
                    isStartEmpty = string.IsNullOrWhiteSpace(startDateTimeText),
                    isEndEmpty = string.IsNullOrWhiteSpace(endDateTimeText);
            // Each field gets its own error when its text neither parses as a date nor contains a
            // token.
            if (shouldUpdateDateTime && !parsedStartSuccess && !hasStartToken)
            {
                this.uxStartDateTimeContainer.ValidationError = string.Format(Obnevio.Workflow.Resources.Invalid_TimeWindow, startDateTimeText, endDateTimeText);
                if (!isStartEmpty)
                {
                    this.uxStartDateTimeContainer.ValidationError = Obnevio.Workflow.Resources.Empty_Start_DateTime;
                }
            }
            else
            {
                this.uxStartDateTimeContainer.ValidationError = string.Empty;
            }

            if (shouldUpdateDateTime && !parsedEndSuccess && !hasEndToken)
            {
                this.uxEndDateTimeContainer.ValidationError = string.Format(Obnevio.Workflow.Resources.Invalid_TimeWindow, startDateTimeText, endDateTimeText);
                if (!isEndEmpty)
                {
                    this.uxEndDateTimeContainer.ValidationError = Obnevio.Workflow.Resources.Empty_End_DateTime;
                }
            }
            else
            {
                this.uxEndDateTimeContainer.ValidationError = string.Empty;
            }

            // General datetime warning
            if (shouldUpdateDateTime && parsedStartSuccess && parsedEndSuccess && parsedEndDateTime <= parsedStartDateTime)
            {
                // These comparison checks run after the per-field ones and overwrite their
                // messages. Example: start "5/1/2030 9:00 AM" and end "5/1/2030 8:00 AM" both
                // parse, and end is not after start, so both fields get Invalid_DateTime. If the
                // order is fine but the end is already past, only the end field gets
                // Invalid_EndTime.
                this.uxStartDateTimeContainer.ValidationError = string.Format(Obnevio.Workflow.Resources.Invalid_DateTime, startDateTimeText, endDateTimeText);
                this.uxEndDateTimeContainer.ValidationError = string.Format(Obnevio.Workflow.Resources.Invalid_DateTime, startDateTimeText, endDateTimeText);
            }
            else if (shouldUpdateDateTime && parsedEndSuccess && parsedEndDateTime < DateTime.Now)
            {
                this.uxEndDateTimeContainer.ValidationError = string.Format(Obnevio.Workflow.Resources.Invalid_EndTime, endDateTimeText);
            }

            this.RefreshOkState();
        } // UpdateDateTimeWarning()

        private void RefreshOkState()
        {
            // OK is enabled only while the start, end and external-reply containers all report
            // valid; the internal reply is never checked here.
            this.uxOK.Enabled = this.uxStartDateTimeContainer.IsValid && this.uxEndDateTimeContainer.IsValid && this.uxOutsideControlWithTokensMenu.IsValid;
        }

        /// <summary>
        /// The date fields are written only when the options hold non-blank text, so blank options
        /// keep the control defaults. Masks are regenerated after the values are set.
        /// </summary>
        private void OptionsToDialogFields(CreateAutoReplyOptions options)
        {
            this.uxEnableRadio.Checked = CreateAutoReplyOptions.GetEnableState(options.AutoReplyState);
            this.uxDisableRadio.Checked = !this.uxEnableRadio.Checked;
            if (!string.IsNullOrWhiteSpace(options.StartDateTime))
            {
                this.uxStartTimeTextBox.FieldValue = options.StartDateTime;
            }

            if (!string.IsNullOrWhiteSpace(options.EndDateTime))
            {
                this.uxEndTimeTextBox.FieldValue = options.EndDateTime;
            }

            this.uxStartTimeTextBox.GenerateMask();
            this.uxEndTimeTextBox.GenerateMask();
            this.uxDurationCheckBox.Checked = CreateAutoReplyOptions.GetScheduleState(options.AutoReplyState);
            this.uxTimeOverwriteCheckBox.Checked = !options.OverwriteDuration;
            this.uxMsgOverwriteCheckBox.Checked = !options.OverwriteMessage;
            this.uxEnableExternalCheckBox.Checked = CreateAutoReplyOptions.GetEnableExternalAudience(options.ExternalAudience);
            this.uxAllExternalAudienceRadio.Checked = CreateAutoReplyOptions.GetAllExternalAudience(options.ExternalAudience);
            // Setting the contacts radio to the inverse of the all-audience radio leaves exactly
            // one of the pair checked.
            this.uxContactsOnlyRadio.Checked = !this.uxAllExternalAudienceRadio.Checked;
            this.uxInsideTextBox.Text = options.InternalReply;
            this.uxOutsideTextBox.Text = options.ExternalReply;
        }

        private void InitComponent(CreateAutoReplyOptions options)
        {
            // The icon is disposed after use, and each button gets its own bitmap from ToBitmap.
            using (Icon icon = new Icon(Obnevio.Workflow.Resources.DatePicker, 16, 16))
            {
                this.uxStartCalendarButton.Image = icon.ToBitmap();
                this.uxEndCalendarButton.Image = icon.ToBitmap();
            }

            // These radios are created in code rather than by the designer and must exist before
            // OptionsToDialogFields writes to them.
            this.uxEnableRadio = new RadioButton();
            this.uxDisableRadio = new RadioButton();

            this.OptionsToDialogFields(options);

            // Each text box resolves tokens from its own container, so the four fields keep
            // separate token sets.
            this.uxStartTimeTextBox.ResolveTokens += StartDateTimeResolveTokens;
            this.uxEndTimeTextBox.ResolveTokens += EndDateTimeResolveTokens;
            this.uxInsideTextBox.ResolveTokens += InsideMessageResolveTokens;
            this.uxOutsideTextBox.ResolveTokens += OutsideMessageResolveTokens;
        }

        private void StartDateTimeResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxStartDateTimeContainer.AllTokens;
        }

        private void EndDateTimeResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxEndDateTimeContainer.AllTokens;
        }

        private void InsideMessageResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxInsideControlWithTokensMenu.AllTokens;
        }

        private void OutsideMessageResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxOutsideControlWithTokensMenu.AllTokens;
        }

        #region Event Handlers

        /// <summary>
        /// Switching replies on or off affects both the schedule and the message controls, so both
        /// passes run.
        /// </summary>
        private void UxDisableRadioCheckedChanged(object sender, EventArgs e)
        {
            this.RefreshConfigUi(this.ReadOnly);
            this.RefreshMessageUi(this.ReadOnly);
        }

        private void UxEnableRadioCheckedChanged(object sender, EventArgs e)
        {
            this.RefreshConfigUi(this.ReadOnly);
            this.RefreshMessageUi(this.ReadOnly);
        }

        /// <summary>
        /// The duration checkbox only gates schedule controls, so only the config pass runs.
        /// </summary>
        private void UxDurationCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.RefreshConfigUi(this.ReadOnly);
        }

        private void UxEnableExternalCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.RefreshMessageUi(this.ReadOnly);
        }

        private void StartCalendarClick(object sender, EventArgs e)
        {
            this.CalendarClick(this.StartTimeText, this.uxStartCalendarButton);
        }
        
        private void EndCalendarClick(object sender, EventArgs e)
        {
            this.CalendarClick(this.EndTimeText, this.uxEndCalendarButton);
        }

        private void StartCalendarMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {

            // The menu is static and outlives this dialog, so the handler detaches itself before
            // anything else; otherwise a later dialog would still call into this one.
            CalendarMenu.Closed -= this.StartCalendarMenuClosed;

            // A null DateSelected means the menu closed without a pick, and the text is left as it
            // was. A picked date is written in the culture's short date and time form ("g").
            if (CalendarMenuItem.DateSelected != null)
            {
                var newDate = CalendarMenuItem.DateSelected.Value;
                this.uxStartTimeTextBox.FieldValue = newDate.ToString("g", CultureInfo.CurrentCulture);
            }

            this.uxStartTimeTextBox.SelectAll();
            this.uxStartTimeTextBox.Focus();
        }

        private void EndCalendarMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Detaches itself for the same reason as the start handler, since the shared menu
            // keeps its subscribers.
            CalendarMenu.Closed -= this.EndCalendarMenuClosed;

            if (CalendarMenuItem.DateSelected != null)
            {
                var newDate = CalendarMenuItem.DateSelected.Value;
                this.uxEndTimeTextBox.FieldValue = newDate.ToString("g", CultureInfo.CurrentCulture);
            }

            this.uxEndTimeTextBox.SelectAll();
            this.uxEndTimeTextBox.Focus();
        }

        /// <summary>
        /// The calendar opens on the date in the field, or on today when the field is empty or does
        /// not parse. MinDate is today, and earlier dates are moved up to today. Example: "1/1/2020
        /// 10:00 AM" parses but is past, so today is shown. ResetDateSelected clears a previous
        /// pick so the Closed handler cannot reuse it.
        /// </summary>
        private void CalendarClick(string inputText, FlatButton trigButton)
        {
            DateTime today = DateTime.Today;
            if (string.IsNullOrEmpty(inputText) || !DateTime.TryParse(inputText, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out DateTime selectedDate))
            {
                selectedDate = today;
            }
            CalendarMenuItem.ResetDateSelected();
            CalendarMenuItem.Calendar.MinDate = today;
            CalendarMenuItem.Calendar.SetDate(selectedDate > today ? selectedDate : today);

            // The delegate appears to persist even when the dialog closes (i.e. subsequent launching in the same process)
            // so we need to remove them each time...instancing would work too.
            if (trigButton == this.uxStartCalendarButton)
            {
                CalendarMenu.Closed += this.StartCalendarMenuClosed;
            }
            else if (trigButton == this.uxEndCalendarButton)
            {
                CalendarMenu.Closed += this.EndCalendarMenuClosed;
            }

            // The menu opens below the button, aligned to its left edge in left-to-right layout
            // and offset by its width in right-to-left layout.
            CalendarMenu.Show(trigButton, this.RightToLeft == RightToLeft.No ? 0 : trigButton.Width, trigButton.Height);
        }

        /// <summary>
        /// Typing in the external reply can add or clear the empty-message warning and change
        /// whether OK is enabled.
        /// </summary>
        private void UxOutsideTextBoxTextChanged(object sender, EventArgs e)
        {
            this.UpdateMessageWarning(this.ReadOnly);
        }

        /// <summary>
        /// Only the date validation and OK state are re-run.
        /// </summary>
        private void UxTimeOverwriteCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateDateTimeWarning(this.ReadOnly);
        }

        /// <summary>
        /// The overwrite box is part of the empty-external-message condition, so the warning is
        /// re-evaluated.
        /// </summary>
        private void UxMsgOverwriteCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateMessageWarning(this.ReadOnly);
        }

        /// <summary>
        /// Either date changing can change the comparison between the two, so both date text boxes
        /// re-run the full date validation.
        /// </summary>
        private void EndDateTimeTextBox_TextChanged(object sender, EventArgs e)
        {
            this.UpdateDateTimeWarning(this.ReadOnly);
        }

        private void StartDateTimeTextBox_TextChanged(object sender, EventArgs e)
        {
            this.UpdateDateTimeWarning(this.ReadOnly);
        }
        #endregion
    }
}
