/*
 * Edits a DurationInformation value in a property panel, where the user picks either a relative
 * delay in days, hours and minutes (optionally excluding weekends and holidays) or a specific date
 * and time. Load copies the bound Value into the child controls, turning the stored invariant date
 * string into current-culture text. Save reads the controls back, converts the date to invariant
 * form and assigns Value only when it differs. Nearly every child change handler calls Save, and
 * OnValueChanged calls Load, so a loading flag stops Load's own control updates from writing back.
 * Edit menu commands go to whichever input has focus, and a calendar drop-down shared by all
 * instances fills the date field.
 */
namespace Obnevio.Workflow.Activities.UI
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using Obnevio.ComponentModel;
    using Obnevio.UI;
    using Obnevio.UI.EditPanel;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    /// <summary>
    /// Provides an edit control for editing an <see cref="DurationInformation"/> object.
    /// </summary>
    public class DurationEditControl : EditPanelControlBase, ISupportEditMenu, IHeightDependsOnWidth
    {
        /// <summary>
        /// Shared by every instance and created lazily by CalendarMenu; the opening instance
        /// attaches its Closed handler in ShowCalendar_Click and removes it in CalendarMenu_Closed,
        /// so only that instance reacts to the close.
        /// </summary>
        private static ContextMenuStrip calendarMenu;
        private static ToolStripCalendar calendarMenuItem;

        /// <summary>
        /// Filled lazily by CurrentDesigner and reset by OnContextChanged, so the designer is
        /// looked up again only when the context changes.
        /// </summary>
        private IDesigner currentDesigner;
        private IDesigner defaultDesigner;
        /// <summary>
        /// Text the masked date field shows for empty input, captured once in the constructor; Save
        /// treats it as no date and Load puts it back when no date is stored.
        /// </summary>
        private string defaultDateTimeText;

        /// <summary>
        /// True only while Load runs, because setting the radio buttons, spin values and checkbox
        /// raises events whose handlers call Save; Save returns early so a half-loaded state is
        /// never written to Value.
        /// </summary>
        private bool loading;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label uxDaysLabel;
        private System.Windows.Forms.Label uxHoursLabel;
        private System.Windows.Forms.Label uxMinutesLabel;
        private System.Windows.Forms.RadioButton uxUseDuration;
        private System.Windows.Forms.RadioButton uxUseDate;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxDateTimeContainer;
        private Obnevio.UI.FlatButton uxShowCalendar;
        private Obnevio.UI.TokenTextBox uxDateTime;
        private System.Windows.Forms.CheckBox uxExcludeHolidays;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxMinutes;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxHours;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxDays;

        /// <summary>
        /// Initializes a new instance of the DurationEditControl class.
        /// </summary>
        public DurationEditControl()
        {
            this.InitializeComponent();
            // ToBitmap makes a separate bitmap for the button, so the icon can be disposed as soon
            // as the using block ends.
            using (System.Drawing.Icon icon = new System.Drawing.Icon(Resources.DatePicker, 16, 16))
            {
                this.uxShowCalendar.Image = icon.ToBitmap();
            }

            // Must run after InitializeComponent has set the field's mask, since the default text
            // depends on it.
            this.defaultDateTimeText = this.uxDateTime.GetFieldText(string.Empty);

            // Spin controls save on every value change, while the date field saves only when it
            // loses focus, so partly typed masked text is not saved halfway through an edit.
            this.uxDays.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.Days_ValueChanged);
            this.uxHours.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.Hours_ValueChanged);
            this.uxMinutes.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.Minutes_ValueChanged);
            this.uxDateTime.LostFocus += new EventHandler(this.DateTime_LostFocus);
            // Tokens for the date text box come from its surrounding container, which receives
            // them in RefreshContext.
            this.uxDateTime.ResolveTokens += new EventHandler<TokenTextBox.ResolveTokensEventArgs>(this.DateTime_ResolveTokens);
        }

        /// <summary>
        /// Gets the designer associated with Control.
        /// </summary>
        protected virtual IDesigner CurrentDesigner
        {
            // Looks in three places in order: the context's IDesigner service, then the designer
            // given to SetDefaultDesigner, then a new DefaultDesigner, so this getter never
            // returns null. The result is cached until OnContextChanged resets it.
            get
            {
                if (this.currentDesigner == null)
                {
                    if (this.Context != null)
                    {
                        this.currentDesigner = this.Context.GetService(typeof(IDesigner)) as IDesigner;
                    }

                    if (this.currentDesigner == null)
                    {
                        if (this.defaultDesigner != null)
                        {
                            this.currentDesigner = this.defaultDesigner;
                        }
                        else
                        {
                            this.currentDesigner = new DefaultDesigner();
                        }
                    }
                }

                return this.currentDesigner;
            }
        }

        /// <summary>
        /// Created once and shared by all instances through the static field; CalendarMenu places
        /// this same item in the shared menu.
        /// </summary>
        private static ToolStripCalendar CalendarMenuItem
        {
            get
            {
                if (calendarMenuItem == null)
                {
                    calendarMenuItem = new ToolStripCalendar();
                }

                return calendarMenuItem;
            }
        }

        private static ContextMenuStrip CalendarMenu
        {
            get
            {
                if (calendarMenu == null)
                {
                    // The menu holds only the calendar item, so the image margin is turned off.
                    calendarMenu = new ThemedContextMenuStrip();
                    calendarMenu.ShowImageMargin = false;
                    calendarMenu.Items.Add(CalendarMenuItem);
                }

                return calendarMenu;
            }
        }

        /// <summary>
        /// Checks the days, hours, minutes and date inputs in that order and returns the first that
        /// contains focus, or null. Each edit menu member below re-reads it, so the target always
        /// matches focus at the time of the call.
        /// </summary>
        private ISupportEditMenu EditMenuTarget
        {
            get
            {
                if (this.uxDays.ContainsFocus)
                {
                    return this.uxDays;
                }

                if (this.uxHours.ContainsFocus)
                {
                    return this.uxHours;
                }

                if (this.uxMinutes.ContainsFocus)
                {
                    return this.uxMinutes;
                }

                if (this.uxDateTime.ContainsFocus)
                {
                    return this.uxDateTime;
                }

                return null;
            }
        }

        #region ISupportEditMenu Members

        /// <summary>
        /// With no focused input every Can method returns false, and each command method below does
        /// nothing.
        /// </summary>
        bool ISupportEditMenu.CanUndo()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanUndo();
        }

        bool ISupportEditMenu.CanRedo()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanRedo();
        }

        bool ISupportEditMenu.CanCut()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanCut();
        }

        bool ISupportEditMenu.CanCopy()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanCopy();
        }

        bool ISupportEditMenu.CanPaste()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanPaste();
        }

        bool ISupportEditMenu.CanDelete()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanDelete();
        }

        bool ISupportEditMenu.CanSelectAll()
        {
            return this.EditMenuTarget != null && this.EditMenuTarget.CanSelectAll();
        }

        void ISupportEditMenu.Undo()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Undo();
            }
        }

        void ISupportEditMenu.Redo()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Redo();
            }
        }

        void ISupportEditMenu.Cut()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Cut();
            }
        }

        void ISupportEditMenu.Copy()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Copy();
            }
        }

        void ISupportEditMenu.Paste()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Paste();
            }
        }

        void ISupportEditMenu.Delete()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.Delete();
            }
        }

        void ISupportEditMenu.SelectAll()
        {
            if (this.EditMenuTarget != null)
            {
                this.EditMenuTarget.SelectAll();
            }
        }

        #endregion

        /// <summary>
        /// Allows code external to the control to set the default designer.
        /// </summary>
        /// <param name="designer">Designer to set default to.</param>
        public void SetDefaultDesigner(IDesigner designer)
        {
            // Used only when neither a cached designer nor a context IDesigner service exists.
            // Setting it does not clear the cache, so it takes effect once the cache is empty or
            // OnContextChanged resets it.
            this.defaultDesigner = designer;
        }

        /// <summary>
        /// Edits the property value.
        /// </summary>
        public override void EditProperty()
        {
            // Focuses whichever radio button matches the current mode.
            if (this.uxUseDuration.Checked)
            {
                this.uxUseDuration.Focus();
            }
            else
            {
                this.uxUseDate.Focus();
            }
        }

        /// <summary>
        /// Edits the value.
        /// </summary>
        public override void EditValue()
        {
            // Each call moves focus one step forward and selects the text of the spin control it
            // lands on. In duration mode the order is radio button, days, hours, minutes,
            // exclude-holidays checkbox, then the next property. For example, with focus in hours,
            // the next call selects and focuses minutes.
            if (this.uxUseDuration.Checked)
            {
                if (!this.ContainsFocus)
                {
                    this.uxUseDuration.Focus();
                }
                else if (this.uxUseDuration.ContainsFocus)
                {
                    this.uxDays.SelectAll();
                    this.uxDays.Focus();
                }
                else if (this.uxDays.ContainsFocus)
                {
                    this.uxHours.SelectAll();
                    this.uxHours.Focus();
                }
                else if (this.uxHours.ContainsFocus)
                {
                    this.uxMinutes.SelectAll();
                    this.uxMinutes.Focus();
                }
                else if (this.uxMinutes.ContainsFocus)
                {
                    this.uxExcludeHolidays.Focus();
                }
                else
                {
                    this.SelectNextProperty();
                }
            }
            else
            {
                // Date mode has a shorter chain: radio button, then the date field, then the next
                // property.
                if (!this.ContainsFocus)
                {
                    this.uxUseDate.Focus();
                }
                else if (this.uxUseDate.ContainsFocus)
                {
                    this.uxDateTime.SelectAll();
                    this.uxDateTime.Focus();
                }
                else
                {
                    this.SelectNextProperty();
                }
            }
        }

        /// <summary>
        /// Saves the value.
        /// </summary>
        public override void Save()
        {
            // Skips saving while Load is pushing values into the controls.
            if (this.loading)
            {
                return;
            }

            // The mask's blank text is stored as an empty string, not as literal placeholder text.
            string dateTime = this.uxDateTime.Text == this.defaultDateTimeText ? string.Empty : this.uxDateTime.Text;
            InvariantCultureDateTime invariantDateTime = new InvariantCultureDateTime(dateTime, true, true);
            // When the text does not convert, for example because it is not a plain date, it is
            // stored exactly as typed.
            if (invariantDateTime.ConversionSuccessful)
            {
                dateTime = invariantDateTime.InvariantValue;
            }

            // Values from both modes are stored whichever mode is selected, so switching radio
            // buttons keeps the other mode's entries.
            DurationInformation newValue = new DurationInformation(
                this.uxUseDate.Checked,
                this.uxDays.Value,
                this.uxHours.Value,
                this.uxMinutes.Value,
                this.uxExcludeHolidays.Checked,
                dateTime);
            DurationInformation oldValue = (DurationInformation)this.Value;

            // Value is replaced only when the new object is not equal to the current one, so saves
            // with no real change leave Value as it was.
            if (!newValue.Equals(oldValue))
            {
                this.Value = newValue;
            }
        }

        /// <summary>
        /// Loads the value.
        /// </summary>
        public override void Load()
        {
            DurationInformation info = this.Value as DurationInformation;
            // Must be set before any control changes, since each change below can call Save.
            this.loading = true;

            this.uxUseDate.Checked = info.UseSpecificDateTime;
            // Both radio buttons are set explicitly so the checked state matches the stored mode
            // in either direction.
            this.uxUseDuration.Checked = !info.UseSpecificDateTime;

            this.uxDays.Value = info.Days;
            this.uxHours.Value = info.Hours;
            this.uxMinutes.Value = info.Minutes;
            this.uxExcludeHolidays.Checked = info.ExcludeWeekendsAndHolidays;
            
            string dateTime = info.SpecifiedDateTime;
            // A stored date that converts to the current culture is shown in local form; otherwise
            // the stored text is shown unchanged.
            if (!string.IsNullOrWhiteSpace(dateTime))
            {
                CurrentCultureDateTime localDateTime = new CurrentCultureDateTime(dateTime, true, true);
                if (localDateTime.ConversionSuccessful)
                {
                    dateTime = localDateTime.LocalValue;
                }
            }
            else
            {
                // Use the mask's default text instead of an empty value.
                dateTime = this.defaultDateTimeText;
            }

            this.uxDateTime.FieldValue = dateTime;

            this.loading = false;
        }

        /// <summary>
        /// Handles a change of the value and reloads the controls.
        /// </summary>
        /// <param name="e">Contains data necessary information about the event that was fired</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Reloads the controls so they follow a Value set from outside this control.
            base.OnValueChanged(e);
            this.Load();
        }

        /// <summary>
        /// Handles the ReadOnlyChanged event
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Radio buttons and the checkbox are disabled, while the spin controls and date field
            // are set read-only, so their contents stay visible.
            this.uxUseDuration.Enabled = !this.ReadOnly;

            this.uxDays.ReadOnly = this.ReadOnly;
            this.uxHours.ReadOnly = this.ReadOnly;
            this.uxMinutes.ReadOnly = this.ReadOnly;
            // The checkbox and the calendar button are also tied to their mode's radio button, the
            // same rule the CheckedChanged handlers apply.
            this.uxExcludeHolidays.Enabled = this.uxUseDuration.Checked && !this.ReadOnly;

            this.uxUseDate.Enabled = !this.ReadOnly;
            this.uxDateTime.DisableFeatures = this.ReadOnly;
            this.uxDateTimeContainer.ReadOnly = this.ReadOnly;

            this.uxShowCalendar.Enabled = this.uxUseDate.Checked && !this.ReadOnly;
        }

        /// <summary>
        /// Refreshes any content which depends on a new Context being set.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            // The cache is set straight from the new context, or to null, so CurrentDesigner's
            // fallback chain runs again when no service is found.
            this.currentDesigner = this.Context != null ? this.Context.GetService(typeof(IDesigner)) as IDesigner : null;

            if (this.CurrentDesigner != null)
            {
                // Radio button captions come from the designer, so a context designer can replace
                // the default captions.
                this.uxUseDate.Text = this.CurrentDesigner.DateInstructions;
                this.uxUseDuration.Text = this.CurrentDesigner.TimeInstructions;
            }

            this.RefreshContext();
        }

        /// <summary>
        /// Refreshes the tokens offered by the input fields from the current context.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();

            // Tokens are cleared first so no token set from an earlier context remains when the
            // new context has no activity proxy.
            this.uxDays.ClearProxyTokens();
            this.uxHours.ClearProxyTokens();
            this.uxMinutes.ClearProxyTokens();
            this.uxDateTimeContainer.ClearProxyTokens();

            if (this.Context != null && this.Context.Instance is IActivityProxyEx)
            {
                IActivityProxyEx proxy = (IActivityProxyEx)this.Context.Instance;
                this.uxDays.SetProxyTokens(proxy, TokenMetaTypes.DataTypes, TokenMetaTypes.NumberToken | TokenMetaTypes.ConstantToken | TokenMetaTypes.ExpressionToken);
                this.uxHours.SetProxyTokens(proxy, TokenMetaTypes.DataTypes, TokenMetaTypes.NumberToken | TokenMetaTypes.ConstantToken | TokenMetaTypes.ExpressionToken);
                this.uxMinutes.SetProxyTokens(proxy, TokenMetaTypes.DataTypes, TokenMetaTypes.NumberToken | TokenMetaTypes.ConstantToken | TokenMetaTypes.ExpressionToken);
                this.uxDateTimeContainer.SetProxyTokens(proxy, TokenMetaTypes.DataTypes, TokenMetaTypes.NumberToken | TokenMetaTypes.ConstantToken | TokenMetaTypes.ExpressionToken);
            }

            // Reparsing runs whether or not a proxy was found, so text already in the fields is
            // checked against the current token set.
            this.uxDays.TextBox.ReparseTokens();
            this.uxHours.TextBox.ReparseTokens();
            this.uxMinutes.TextBox.ReparseTokens();
            this.uxDateTime.ReparseTokens();
        }

        private void UseDate_CheckedChanged(object sender, EventArgs e)
        {
            // A radio group raises CheckedChanged on both buttons when the mode switches; saving
            // only on the newly checked one gives one Save per switch.
            if (this.uxUseDate.Checked)
            {
                this.Save();
            }

            this.uxDateTimeContainer.Enabled = this.uxUseDate.Checked;

            this.uxShowCalendar.Enabled = this.uxUseDate.Checked && !this.ReadOnly;
        }

        /// <summary>
        /// Mirror of UseDate_CheckedChanged for duration mode; it enables the spin controls and,
        /// when not read-only, the exclude-holidays checkbox.
        /// </summary>
        private void uxUseDuration_CheckedChanged(object sender, EventArgs e)
        {
            if (this.uxUseDuration.Checked)
            {
                this.Save();
            }

            this.uxDays.Enabled = this.uxUseDuration.Checked;
            this.uxHours.Enabled = this.uxUseDuration.Checked;
            this.uxMinutes.Enabled = this.uxUseDuration.Checked;
            this.uxExcludeHolidays.Enabled = this.uxUseDuration.Checked && !this.ReadOnly;
        }

        private void Days_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

        private void Hours_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

        private void Minutes_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

        private void ExcludeHolidays_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// The date field's only path to Save, apart from a calendar pick.
        /// </summary>
        private void DateTime_LostFocus(object sender, EventArgs e)
        {
            this.Save();
        }

        private void DateTime_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxDateTimeContainer.AllTokens;
        }

        private void ShowCalendar_Click(object sender, EventArgs e)
        {
            // Today's date is both the earliest selectable day and the fallback for the calendar's
            // initial date.
            DateTime now = System.DateTime.Today;
            DateTime dateToShow = now;

            string value = this.uxDateTime.Text;
            // A failed TryParse overwrites dateToShow, so it is set back to today when the text is
            // empty or does not parse.
            if (string.IsNullOrEmpty(value) || !DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out dateToShow))
            {
                dateToShow = now;
            }

            // Cleared before each opening so CalendarMenu_Closed only sees a date picked this
            // time.
            CalendarMenuItem.ResetDateSelected();
            CalendarMenuItem.Calendar.MinDate = now;

            // Because MinDate is today, a parsed date that is today or earlier opens the calendar
            // on today instead.
            if (dateToShow > now)
            {
                CalendarMenuItem.Calendar.SetDate(dateToShow);
            }
            else
            {
                CalendarMenuItem.Calendar.SetDate(now);
            }

            // The handler is added on each opening of the shared static menu and removed when it
            // closes.
            CalendarMenu.Closed += this.CalendarMenu_Closed;
            // The menu drops below the button and lines up with its left edge in left-to-right
            // layout, or its right edge in right-to-left layout.
            CalendarMenu.Show(this.uxShowCalendar, this.RightToLeft == RightToLeft.No ? 0 : this.uxShowCalendar.Width, this.uxShowCalendar.Height);
        }

        private void CalendarMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Removed first so a later opening by another instance does not also run this
            // instance's handler.
            CalendarMenu.Closed -= this.CalendarMenu_Closed;
            if (CalendarMenuItem.DateSelected.HasValue)
            {
                DateTime dateSelected = CalendarMenuItem.DateSelected.Value;
                // Saves only when UpdateDateField actually changed the field.
                if (this.UpdateDateField(dateSelected))
                {
                    this.Save();
                }
            }

            // Focus returns to the date field whether or not a date was picked.
            this.uxDateTime.SelectAll();
            this.uxDateTime.Focus();
        }

        /// <summary>
        /// Replaces only the date part of the field and returns whether it changed anything. The
        /// existing time part is kept; if the field has none, the time comes from the picked
        /// DateTime. For example, a field holding one date at 09:30 plus a different picked day
        /// gives the picked day at 09:30 and returns true; picking the same day returns false and
        /// leaves the field untouched.
        /// </summary>
        private bool UpdateDateField(DateTime dateTime)
        {
            string existingValue = this.uxDateTime.FieldValue;
            string newDateString = Obnevio.Workflow.StringConvert.GetDateString(dateTime);
            string existingDate = DateTimeUtility.ExtractDatePart(existingValue);
            if (newDateString != existingDate)
            {
                string existingTime = DateTimeUtility.ExtractTimePart(existingValue);
                if (string.IsNullOrEmpty(existingTime))
                {
                    existingTime = StringConvert.GetTimeString(dateTime);
                }

                this.uxDateTime.FieldValue = DateTimeUtility.MakeDateTime(newDateString, existingTime);
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DurationEditControl));
            this.uxDateTime = new Obnevio.UI.TokenTextBox();
            this.uxDaysLabel = new System.Windows.Forms.Label();
            this.uxHoursLabel = new System.Windows.Forms.Label();
            this.uxMinutesLabel = new System.Windows.Forms.Label();
            this.uxUseDuration = new System.Windows.Forms.RadioButton();
            this.uxUseDate = new System.Windows.Forms.RadioButton();
            this.uxDateTimeContainer = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxShowCalendar = new Obnevio.UI.FlatButton();
            this.uxExcludeHolidays = new System.Windows.Forms.CheckBox();
            this.uxMinutes = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxHours = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxDays = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxDateTimeContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxDateTime
            // 
            this.uxDateTime.AllowDrop = true;
            resources.ApplyResources(this.uxDateTime, "uxDateTime");
            this.uxDateTime.CacheTokens = false;
            this.uxDateTime.CaptionText = null;
            this.uxDateTime.FieldType = Obnevio.ComponentModel.FieldType.DateTime;
            this.uxDateTime.Name = "uxDateTime";
            this.uxDateTime.RegEx = "##/##/#### ##:## ??";
            this.uxDateTime.SupportsGoToDefinition = false;
            this.uxDateTime.SupportsTokenEditor = true;
            this.uxDateTime.UseInternalContextMenu = true;
            // 
            // uxDaysLabel
            // 
            resources.ApplyResources(this.uxDaysLabel, "uxDaysLabel");
            this.uxDaysLabel.AutoEllipsis = true;
            this.uxDaysLabel.Name = "uxDaysLabel";
            // 
            // uxHoursLabel
            // 
            resources.ApplyResources(this.uxHoursLabel, "uxHoursLabel");
            this.uxHoursLabel.AutoEllipsis = true;
            this.uxHoursLabel.Name = "uxHoursLabel";
            // 
            // uxMinutesLabel
            // 
            resources.ApplyResources(this.uxMinutesLabel, "uxMinutesLabel");
            this.uxMinutesLabel.AutoEllipsis = true;
            this.uxMinutesLabel.Name = "uxMinutesLabel";
            // 
            // uxUseDuration
            // 
            resources.ApplyResources(this.uxUseDuration, "uxUseDuration");
            this.uxUseDuration.Checked = true;
            this.uxUseDuration.Name = "uxUseDuration";
            this.uxUseDuration.TabStop = true;
            this.uxUseDuration.UseVisualStyleBackColor = true;
            this.uxUseDuration.CheckedChanged += new System.EventHandler(this.uxUseDuration_CheckedChanged);
            // 
            // uxUseDate
            // 
            resources.ApplyResources(this.uxUseDate, "uxUseDate");
            this.uxUseDate.Name = "uxUseDate";
            this.uxUseDate.UseVisualStyleBackColor = true;
            this.uxUseDate.CheckedChanged += new System.EventHandler(this.UseDate_CheckedChanged);
            // 
            // uxDateTimeContainer
            // 
            resources.ApplyResources(this.uxDateTimeContainer, "uxDateTimeContainer");
            this.uxDateTimeContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxDateTimeContainer.Controls.Add(this.uxDateTime);
            this.uxDateTimeContainer.InputControl = this.uxDateTime;
            this.uxDateTimeContainer.Name = "uxDateTimeContainer";
            this.uxDateTimeContainer.RightToLeftLayout = false;
            this.uxDateTimeContainer.ShowTokenDialogItem = true;
            // 
            // uxShowCalendar
            // 
            resources.ApplyResources(this.uxShowCalendar, "uxShowCalendar");
            this.uxShowCalendar.BorderColor = System.Drawing.Color.Black;
            this.uxShowCalendar.DisabledAlpha = ((byte)(200));
            this.uxShowCalendar.DisabledImage = null;
            this.uxShowCalendar.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Tint;
            this.uxShowCalendar.DrawBorder = true;
            this.uxShowCalendar.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxShowCalendar.Image = null;
            this.uxShowCalendar.Name = "uxShowCalendar";
            this.uxShowCalendar.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxShowCalendar.StretchImage = false;
            this.uxShowCalendar.Click += new System.EventHandler(this.ShowCalendar_Click);
            // 
            // uxExcludeHolidays
            // 
            resources.ApplyResources(this.uxExcludeHolidays, "uxExcludeHolidays");
            this.uxExcludeHolidays.AutoEllipsis = true;
            this.uxExcludeHolidays.Name = "uxExcludeHolidays";
            this.uxExcludeHolidays.UseVisualStyleBackColor = true;
            this.uxExcludeHolidays.CheckedChanged += new System.EventHandler(this.ExcludeHolidays_CheckedChanged);
            // 
            // uxMinutes
            // 
            resources.ApplyResources(this.uxMinutes, "uxMinutes");
            this.uxMinutes.BackColor = System.Drawing.Color.Transparent;
            this.uxMinutes.CacheTokensForTextBox = false;
            this.uxMinutes.DisplayFormat = null;
            this.uxMinutes.Name = "uxMinutes";
            this.uxMinutes.RightToLeftLayout = false;
            this.uxMinutes.ShowTokenDialogItem = true;
            this.uxMinutes.SupportsGoToDefinition = false;
            this.uxMinutes.SupportsTokenEditor = true;
            this.uxMinutes.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxHours
            // 
            resources.ApplyResources(this.uxHours, "uxHours");
            this.uxHours.BackColor = System.Drawing.Color.Transparent;
            this.uxHours.CacheTokensForTextBox = false;
            this.uxHours.DisplayFormat = null;
            this.uxHours.Name = "uxHours";
            this.uxHours.RightToLeftLayout = false;
            this.uxHours.ShowTokenDialogItem = true;
            this.uxHours.SupportsGoToDefinition = false;
            this.uxHours.SupportsTokenEditor = true;
            this.uxHours.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxDays
            // 
            resources.ApplyResources(this.uxDays, "uxDays");
            this.uxDays.BackColor = System.Drawing.Color.Transparent;
            this.uxDays.CacheTokensForTextBox = false;
            this.uxDays.DisplayFormat = null;
            this.uxDays.Name = "uxDays";
            this.uxDays.RightToLeftLayout = false;
            this.uxDays.ShowTokenDialogItem = true;
            this.uxDays.SupportsGoToDefinition = false;
            this.uxDays.SupportsTokenEditor = true;
            this.uxDays.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // DurationEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxUseDate);
            this.Controls.Add(this.uxDays);
            this.Controls.Add(this.uxHours);
            this.Controls.Add(this.uxMinutes);
            this.Controls.Add(this.uxShowCalendar);
            this.Controls.Add(this.uxDateTimeContainer);
            this.Controls.Add(this.uxUseDuration);
            this.Controls.Add(this.uxMinutesLabel);
            this.Controls.Add(this.uxHoursLabel);
            this.Controls.Add(this.uxDaysLabel);
            this.Controls.Add(this.uxExcludeHolidays);
            this.Name = "DurationEditControl";
            this.uxDateTimeContainer.ResumeLayout(false);
            this.uxDateTimeContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Describes the required functions for a component to function within a DurationEditControl.
        /// </summary>
        public interface IDesigner
        {
            /// <summary>
            /// Gets the instructions for entering a date
            /// </summary>
            string DateInstructions { get; }

            /// <summary>
            /// Gets the instructions for entering a time period
            /// </summary>
            string TimeInstructions { get; }
        }

        /// <summary>
        /// Default designer for this control.
        /// </summary>
        private class DefaultDesigner : IDesigner
        {
            /// <summary>
            /// Gets the date instructions.
            /// </summary>
            string IDesigner.DateInstructions
            {
                // Caption for the date-mode radio button: the resource summary text followed by a
                // colon.
                get
                {
                    return string.Format("{0}:", Summaries.DelayUntil);
                }
            }

            /// <summary>
            /// Gets the time instructions.
            /// </summary>
            string IDesigner.TimeInstructions
            {
                // Caption for the duration-mode radio button, built the same way.
                get
                {
                    return string.Format("{0}:", Summaries.DelayFor);
                }
            }
        }
    }
}
