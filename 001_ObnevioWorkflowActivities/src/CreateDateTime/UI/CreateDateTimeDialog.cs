/*
 * A dialog that edits one Create Date/Time token. The constructor loads a CreateDateTimeTokenProxy
 * into the name box, the date and time controls and the adjustment list through the private
 * DateTimeToken setter, and the getter builds a new proxy from whatever the controls hold. Token
 * menus inside the sub-controls come from the activity's token service plus the items listed
 * before the edited one. Edits to the name, changes in a sub-control's validity, style changes and
 * the adjustments checkbox all run Revalidate, which shows the name error indicator and enables OK
 * only for an acceptable configuration. Style changes also swap the offered adjustment units, and
 * height changes of the date or time control run UpdateLayout to resize the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Design;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{

    /// <summary>
    /// Provides UI for adding or editing an "Create Date/Time" token
    /// </summary>
    public class CreateDateTimeDialog : Form, IReadOnly
    {
        #region ---------- Private Fields ----------

        /// <summary>
        /// Names of the other tokens in the list, without the one being edited. Revalidate matches
        /// the typed name against them, ignoring case, to report a conflict.
        /// </summary>
        List<string> existingNames = new List<string>();

        /// <summary>
        /// Set in the constructor and cleared in Dispose, which is why HandleShowTokenDialog checks
        /// it for null.
        /// </summary>
        private IActivityProxyEx activity;

        /// <summary>
        /// The "help" topic for this dialog.
        /// </summary>
        private string helpTopic = "Date Token Calculator";

        /// <summary>
        /// Display-name lists filled once in the constructor. UpdateUIDueToStyleChange hands the
        /// adjustment control the operators plus one of the three unit lists.
        /// </summary>
        List<string> operators = new List<string>();
        List<string> dateUnits = new List<string>();
        List<string> timeUnits = new List<string>();
        List<string> allUnits = new List<string>();

        /// <summary>
        /// Filled by InitializeTokens from the existing items that come before the edited token.
        /// HandleShowTokenDialog shows selfTokens as an extra "previous items" group.
        /// </summary>
        private List<Token> dateTimeTokens;
        private List<Token> numericTokens;
        private List<Token> selfTokens;

        /// <summary>
        /// Whether or not this dialog is read only.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// A read-only error string to display as a tooltip on the Error Indicator
        /// </summary>
        string nameError = string.Empty;

        /// <summary>
        /// The id of the token we are creating, retrieving, or modifying.
        /// </summary>
        Guid currentTokenId;

        #endregion

        #region ---------- Designer Fields ----------

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label uxNameLabel;
        private LfTextBox uxName;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.CheckBox uxApplyAdjustments;
        private RtlPanel uxAdjustmentContainer;
        private AdjustDateTimeControl uxAdjustmentControl;
        private SpecifyDateControl uxDate;
        private SpecifyTimeControl uxTime;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Label uxDateLabel;
        private System.Windows.Forms.Label uxTimeLabel;
        private FlatButton uxErrorWithName;
        private System.Windows.Forms.ContextMenuStrip uxErrorValidationStrip;
        private System.Windows.Forms.ToolStripMenuItem uxErrorLabel;
        private FlowPanel uxNameContainer;
        private FlowPanelWithLabels uxDateTimeFlowPanelWithLabels;

        #endregion

        #region ---------- Constructors ----------

        /// <summary>
        /// Constructs a Create DateTimeDialog for the given activity.
        /// </summary>
        public CreateDateTimeDialog(IActivityProxyEx activity, CreateDateTimeTokenProxy dateTimeToken, ReadOnlyCollection<CreateDateTimeTokenProxy> existingItems)
        {
            // Both checks run before InitializeComponent, so a null argument throws before any
            // control is created.
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (dateTimeToken == null)
            {
                throw new ArgumentNullException("dateTimeToken");
            }

            // Must come first, because every ux field used below is created here.
            InitializeComponent();

            uxAdjustmentControl.AddLinkText = Resources.DateArithmetic_NewModification;

            this.activity = activity;

            uxErrorWithName.AutoSize = false;
            uxErrorWithName.Image = Resources.ValidationErrorMini;
            
            // One display name per AdjustmentOperator value, in enum order. The getter turns these
            // strings back into enums with Adjustment.ParseOperator.
            foreach (AdjustmentOperator op in Enum.GetValues(typeof(AdjustmentOperator)))
            {
                operators.Add(AttributeHelper.GetDisplayName<AdjustmentOperator>(op));
            }

            foreach (AdjustmentUnit u in Enum.GetValues(typeof(AdjustmentUnit)))
            {
                string displayName = AttributeHelper.GetDisplayName<AdjustmentUnit>(u);
                // Hours, Minutes and Seconds go to the time list and every other unit to the date
                // list. All units also go to allUnits, so allUnits is the union of the two in enum
                // order.
                if(u == AdjustmentUnit.Hours || u == AdjustmentUnit.Minutes || u == AdjustmentUnit.Seconds)
                    timeUnits.Add(displayName);
                else
                    dateUnits.Add(displayName);

                allUnits.Add(displayName);
            }

            // Runs here so the adjustment control already has its operator and unit lists when its
            // defaults and adjustments are assigned below. It uses the styles the date and time
            // controls have at this moment.
            UpdateUIDueToStyleChange();

            // New adjustment rows start as "Add" with the value "1". The default unit is set
            // separately by UpdateUIDueToStyleChange.
            uxAdjustmentControl.DefaultOperator = AttributeHelper.GetDisplayName<AdjustmentOperator>(AdjustmentOperator.Add);
            uxAdjustmentControl.DefaultValue = (1).ToString();

            // These handlers are attached before DateTimeToken is assigned, so loading the token
            // can already trigger Revalidate. That early run sees an empty existingNames, which is
            // why Revalidate is called again after the names are collected.
            uxDate.IsValidChanged += HandleIsValidChanged;
            uxTime.IsValidChanged += HandleIsValidChanged;
            uxAdjustmentControl.IsValidChanged += HandleIsValidChanged;
                
            // Records the token's id and pushes all its settings into the controls. The getter
            // later reuses that id.
            DateTimeToken = dateTimeToken;

            InitializeTokens(activity, dateTimeToken, existingItems);

            // The edited token is skipped so that its own unchanged name does not count as a
            // conflict.
            foreach (CreateDateTimeTokenProxy dt in existingItems)
            {
                if (dt != dateTimeToken)
                {
                    existingNames.Add(dt.TokenName);
                }
            }

            // Sets the OK button and name indicator from the fully loaded state, now that
            // existingNames is complete.
            Revalidate();

            // Style and height handlers are attached only after the initial load, so loading does
            // not trigger them. UpdateLayout is therefore called explicitly at the end.
            uxDate.ShowTokenDialog += HandleShowTokenDialog;
            uxTime.ShowTokenDialog += HandleShowTokenDialog;
            uxAdjustmentControl.ShowTokenDialog += HandleShowTokenDialog;

            uxDate.StyleChanged += Date_StyleChanged;
            uxTime.StyleChanged += Time_StyleChanged;
            uxDate.HeightChanged += Date_HeightChanged;
            uxTime.HeightChanged += Time_HeightChanged;

            UpdateLayout();
        }

        #endregion

        #region ---------- Public Properties ----------

        /// <summary>
        /// Gets or sets a <see cref="CreateDateTimeTokenProxy"/> describing the settings that are configured in this dialog.
        /// </summary>
        public CreateDateTimeTokenProxy DateTimeToken
        {
            // Builds a new proxy on every call from the controls' current values. Every date and
            // time form (token string, next weekday, next month, components) is captured whatever
            // style is selected, and the chosen styles travel alongside so the consumer knows
            // which form applies.
            get
            {
                // Get the basic information for creation the DateTime token
                string tokenName = uxName.Text;
                SpecifyDateControl.Date dateSettings = uxDate.Value;
                SpecifyTimeControl.Time timeSettings = uxTime.Value;
                bool applyAdjustments = uxApplyAdjustments.Checked;

                // Sets the described date
                StringDate date = new StringDate(dateSettings.TokenDate);
                NextDayOfWeekDate dow = new NextDayOfWeekDate(dateSettings.DayOfWeek, dateSettings.DayOfWeekDate);
                NextMonthDate nm = new NextMonthDate(dateSettings.MonthOfYear, dateSettings.MonthOfYearDate);
                ComponentDate cd = new ComponentDate(dateSettings.CustomMonth, dateSettings.CustomDay, dateSettings.CustomYear);

                // Sets the described time
                StringTime time = new StringTime(timeSettings.TokenTime);
                ComponentTime timeC = new ComponentTime(timeSettings.CustomHours, timeSettings.CustomMinutes, timeSettings.CustomSeconds, timeSettings.CustomHourStyle, timeSettings.CustomHourStyleText);

                // Sets the described adjustments
                List<Adjustment> displayedAdjustments = new List<Adjustment>();
                // Adjustment rows are kept even when the checkbox is off. The checkbox only sets
                // the ApplyAdjustments flag below.
                if (uxAdjustmentControl.Adjustments != null)
                {
                    foreach (AdjustDateTimeControl.Adjustment adjustment in uxAdjustmentControl.Adjustments)
                    {
                        // Converts the display strings in a row back into enum values. This is the
                        // reverse of the GetEnumDisplayName conversion done in the setter.
                        AdjustmentOperator op = Adjustment.ParseOperator(adjustment.Operator);
                        AdjustmentUnit unit = Adjustment.ParseUnit(adjustment.Unit);
                        displayedAdjustments.Add(new Adjustment(op, adjustment.Value, unit));
                    }
                }

                // Create the token information
                CreateDateTimeTokenProxy createdToken = new CreateDateTimeTokenProxy(tokenName, dateSettings.Style, timeSettings.Style, date, dow, nm, cd, time, timeC, displayedAdjustments.AsReadOnly(), currentTokenId);
                // Set after construction, so the flag is independent of whether the adjustment
                // list is empty.
                createdToken.ApplyAdjustments = applyAdjustments;
                return createdToken;
            }
            // Private and used only by the constructor, whose null check on dateTimeToken guards
            // the dereferences here.
            private set
            {
                // Kept so that the getter returns a token with the same id as the one loaded.
                currentTokenId = value.TokenId;

                // Initialize the basic settings
                uxName.Text = value.TokenName;

                // Initialize the date settings
                uxDate.Value = new SpecifyDateControl.Date(
                    value.DateStyle,
                    value.TokenDate.Date,
                    value.NextMonthDate.NextMonth,
                    value.NextMonthDate.Date,
                    value.NextDOWDate.NextDayOfWeek,
                    value.NextDOWDate.Date,
                    value.ComponentsDate.Month,
                    value.ComponentsDate.Day,
                    value.ComponentsDate.Year);

                // Initialize the time settings
                uxTime.Value = new SpecifyTimeControl.Time(
                    value.TimeStyle,
                    value.TokenTime.Time,
                    value.ComponentsTime.Hours,
                    value.ComponentsTime.Minutes,
                    value.ComponentsTime.Seconds,
                    value.ComponentsTime.HourStyle,
                    value.ComponentsTime.HourStyleText);

                // Initialize the adjustment settings
                uxApplyAdjustments.Checked = value.Adjustments != null
                    && value.Adjustments.Count > 0 && value.ApplyAdjustments
                    && value.DateStyle != DateSpecificationStyle.NoDate
                    && value.TimeStyle != TimeSpecificationStyle.NoTime;
                // Converts each enum-based Adjustment into the display strings the adjustment
                // control shows. The checkbox line above turns on only when there is at least one
                // adjustment, the token's flag is set, and the date style is not NoDate and the
                // time style is not NoTime; for example, a NoDate token with flagged adjustments
                // loads unchecked but still lists its rows.
                List<AdjustDateTimeControl.Adjustment> displayedAdjustments = new List<AdjustDateTimeControl.Adjustment>();
                if (value.Adjustments != null)
                {
                    foreach (Adjustment a in value.Adjustments)
                    {
                        string operatorName = AttributeHelper.GetEnumDisplayName(a.Operator);
                        string unitName = AttributeHelper.GetEnumDisplayName(a.Unit);
                        displayedAdjustments.Add(new AdjustDateTimeControl.Adjustment(operatorName, a.Value, unitName));
                    }
                }

                uxAdjustmentControl.Adjustments = displayedAdjustments.AsReadOnly();
            }
        }

        #endregion

        #region ---------- Public Functions ----------

        /// <summary>
        /// Puts the name, date, time and adjustment controls into read-only mode together, and the
        /// checkbox is disabled instead. Nothing changes when the value is already the current one.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    uxName.ReadOnly = value;
                    uxDate.ReadOnly = value;
                    uxTime.ReadOnly = value;
                    uxApplyAdjustments.Enabled = !value;
                    uxAdjustmentControl.ReadOnly = value;
                }
            }
        }

        #endregion

        #region ---------- Private Functions ----------

        /// <summary>
        /// Builds the token menus for the date, time and adjustment controls. Existing items are
        /// walked in list order up to the edited token, so only tokens defined before it are
        /// offered; a token that is not in the list, such as a new one, sees every existing item.
        /// </summary>
        private void InitializeTokens(IActivityProxyEx activity, CreateDateTimeTokenProxy dateTimeToken, ReadOnlyCollection<CreateDateTimeTokenProxy> existingItems)
        {
            this.dateTimeTokens = new List<Token>();
            this.numericTokens = new List<Token>();
            this.selfTokens = new List<Token>();

            IProxyTokenService tokenService = activity.GetTokenService();
            ICompositeActivityProxyEx rootActivity = activity.RootActivity;
            TokenCollection rootToken = tokenService.RetrieveTokenDataFromContextActivity(activity);
            var dateTimeMenuItems = new List<ControlWithTokens.TokenListMenuItem>();
            var numericMenuItems = new List<ControlWithTokens.TokenListMenuItem>();
            var bothMenuItems = new List<ControlWithTokens.TokenListMenuItem>();

            if (existingItems != null && existingItems.Count > 0)
            {
                foreach (CreateDateTimeTokenProxy x in existingItems)
                {
                    if (x == dateTimeToken)
                    {
                        break;
                    }

                    // Each earlier item becomes a DateTime-typed token owned by this activity's
                    // SafeName. It is added to all three token lists and shares a single menu item
                    // across the three menu lists.
                    Token discoveredToken = new Token(this.activity.SafeName, x.TokenName, typeof(DateTime), string.Empty, false);
                    this.selfTokens.Add(discoveredToken);
                    this.dateTimeTokens.Add(discoveredToken);
                    this.numericTokens.Add(discoveredToken);
                    ControlWithTokens.TokenListMenuItem menuItem = new ControlWithTokens.TokenListMenuItem(x.TokenName, discoveredToken.FullName, false, x.MetaTypes);
                    dateTimeMenuItems.Add(menuItem);
                    numericMenuItems.Add(menuItem);
                    bothMenuItems.Add(menuItem);
                }
            }

            // The date/time menu starts with the earlier items and then builds from the activity's
            // context tokens, excluding string, numeric, self, reset, read-only, structure and
            // unsupported kinds.
            var tokenListMenuBuilder = new TokenMenuBuilder(dateTimeMenuItems);
            tokenListMenuBuilder.ExcludeFilter = TokenMetaTypes.String | TokenMetaTypes.Numeric
                                                 | TokenMetaTypes.CustomSupported | TokenMetaTypes.Self | TokenMetaTypes.Reset
                                                 | TokenMetaTypes.ReadOnly | TokenMetaTypes.Structure | TokenMetaTypes.Unsupported;
            tokenListMenuBuilder.BuildList(rootToken);

            // The numeric menu starts with the earlier items and then builds from the context
            // tokens, excluding structures, arrays, collections, unsupported and self tokens.
            tokenListMenuBuilder = new TokenMenuBuilder(numericMenuItems);
            tokenListMenuBuilder.ExcludeFilter = TokenMetaTypes.Structure | TokenMetaTypes.Array | TokenMetaTypes.Collection
                                                 | TokenMetaTypes.Unsupported | TokenMetaTypes.Self;
            tokenListMenuBuilder.BuildList(rootToken);

            // bothMenuItems holds the earlier items followed by AllTokens of the numeric builder,
            // the one assigned last.
            bothMenuItems.AddRange(tokenListMenuBuilder.AllTokens);

            // The date and time controls get both date/time and numeric menus. The adjustment
            // control gets only the numeric menu.
            uxDate.SetDateTimeTokens(dateTimeMenuItems, bothMenuItems);
            uxDate.SetNumericTokens(numericMenuItems, bothMenuItems);
            uxTime.SetDateTimeTokens(dateTimeMenuItems, bothMenuItems);
            uxTime.SetNumericTokens(numericMenuItems, bothMenuItems);
            uxAdjustmentControl.SetTokens(numericMenuItems, bothMenuItems);
        }

        /// <summary>
        /// Adjustment validity counts toward OK only while the box is checked, so toggling it must
        /// re-run validation.
        /// </summary>
        private void ApplyAdjustments_CheckedChanged(object sender, EventArgs e)
        {
            uxAdjustmentContainer.Enabled = uxApplyAdjustments.Checked;
            Revalidate();
        }

        /// <summary>
        /// Mouse-wheel support stays on only while the adjustment control has at most three child
        /// controls.
        /// </summary>
        private void AdjustmentControl_Resize(object sender, EventArgs e)
        {
            uxAdjustmentControl.SupportMouseWheel = uxAdjustmentControl.Controls.Count <= 3;
        }

        /// <summary>
        /// Invoked when the user presses F1 while the Create DateTime dialog is focused or Help is otherwise requested.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the event handled and showing the help topic before calling base keeps the
            // help request from being handled again further up.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void Help_Click(object sender, System.EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            // The event source reports whether help came from the Help button or the F1 key.
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.F1Key, null);
        }

        private void HandleIsValidChanged(object sender, EventArgs e)
        {
            Revalidate();
        }

        /// <summary>
        /// Builds the token list fresh on each request: the context tokens plus a "previous items"
        /// group holding selfTokens. The sender is cast to ControlWithTokens, so only those
        /// controls may raise this event. Handled is set in every case, even when there is no
        /// activity or token service.
        /// </summary>
        private void HandleShowTokenDialog(object sender, HandledEventArgs e)
        {
            if (this.activity != null)
            {
                var tokenHandler = this.activity.GetTokenService();
                if (tokenHandler != null)
                {
                    var availableTokens = tokenHandler.RetrieveTokenDataFromContextActivity(this.activity);
                    var previousSelfTokens = new TokenData(activity, Resources.PreviousItems);
                    previousSelfTokens.BoundTokens.UnionWith(this.selfTokens);
                    availableTokens.Add(new TokenCollection(new[] { previousSelfTokens }));
                    ControlWithTokensMenu.ShowTokenDialog((ControlWithTokens) sender, this.activity, availableTokens, null, null, null, null, null);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Validates all settings in the Create DateTime Dialog and enables/disables the primary action button accordingly.
        /// </summary>
        /// <remarks>
        /// Any time you add new UI to this dialog, you should verify that this method disables the primary action button if the
        /// user has configured something invalid.
        /// </remarks>
        private void Revalidate()
        {
            // Update name validation
            if (string.IsNullOrEmpty(uxName.Text))
            {
                // An empty name is checked before duplicates, so a blank name reports Token_NoName
                // and never a conflict.
                nameError = ActivityWarnings.Token_NoName;
            }
            else if (existingNames.Exists(x => string.Compare(x, uxName.Text, true) == 0))
            {
                // Comparison ignores case, so "Due" conflicts with an existing "due".
                nameError = ActivityWarnings.Token_NameConflict;
            }
            else
            {
                nameError = string.Empty;
            }

            // The name will not be considered valid if the dialog doesn't have a valid name.
            bool isNameValid = nameError == string.Empty;

            // The combination where only one setting is specified is considered 'invalid',
            // we want to validate that the user doesn't select 'only date' and 
            // 'only time' -- this is considered bad practice.
            bool dateXORtime =
                (uxDate.DateStyle == DateSpecificationStyle.OnlyDate || uxDate.DateStyle == DateSpecificationStyle.NoDate) 
                && (uxTime.TimeStyle == TimeSpecificationStyle.OnlyTime || uxTime.TimeStyle == TimeSpecificationStyle.NoTime);

            // This condition validates all of the inputs to the dialog. Yes, it is a long condition
            // and can be messy, but it is easy to add to this condition or change its bounds.
            uxOK.Enabled = isNameValid && uxDate.IsValid && uxTime.IsValid
                && (!uxApplyAdjustments.Checked || uxAdjustmentControl.IsValid)
                && !dateXORtime;

            // The indicator is shown only while nameError holds a message. Its click handler shows
            // that message.
            uxErrorWithName.Visible = !isNameValid;

            // Update the width of the name box to account for being hidden when
            // the error indicator is visible
            uxName.Width = uxNameContainer.Width - uxNameLabel.Width - uxNameLabel.Margin.Right - uxName.Margin.Left
                - (isNameValid ? 0 : (uxName.Margin.Right + uxErrorWithName.Margin.Left + uxErrorWithName.Width));
        }

        /// <summary>
        /// Determines whether the given CLR type is a supported numeric type.
        /// </summary>
        /// <returns>true if the given type is not null and is a supported numeric type; otherwise, false.</returns>
        private bool IsNumericType(Type type)
        {
            return type == typeof(int)
                || type == typeof(uint)
                || type == typeof(short)
                || type == typeof(ushort)
                || type == typeof(long)
                || type == typeof(ulong)
                || type == typeof(float)
                || type == typeof(double)
                || type == typeof(byte)
                || type == typeof(sbyte)
                || type == typeof(decimal);
        }

        #endregion

        #region ---- UI event handling ----

        /// <summary>
        /// Both style handlers re-run validation, because the date/time combination counts toward
        /// OK, and re-offer adjustment units to suit the new combination.
        /// </summary>
        private void Date_StyleChanged(object sender, EventArgs e)
        {
            // Need to check whether the data/time controls are valid
            Revalidate();

            // Need to update the adjustment control based on the style
            UpdateUIDueToStyleChange();
        }

        private void Time_StyleChanged(object sender, EventArgs e)
        {
            // Need to check whether the data/time controls are valid
            Revalidate();

            // Need to update the adjustment control based on the style
            UpdateUIDueToStyleChange();
        }

        /// <summary>
        /// Either control changing height changes the stacked layout, so the whole form is
        /// re-measured.
        /// </summary>
        private void Date_HeightChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        private void Time_HeightChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Does nothing while the name is valid. Otherwise the message appears in a strip just
        /// below the indicator, at its left edge for left-to-right layouts and offset by its width
        /// for right-to-left layouts.
        /// </summary>
        private void uxErrorWithName_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(nameError))
            {
                this.uxErrorLabel.Text = nameError;
                this.uxErrorValidationStrip.Show(uxErrorWithName, RightToLeft == RightToLeft.No ? 0 : uxErrorWithName.Width, uxErrorWithName.Height);
            }
        }

        #endregion

        #region ---------- Helper Functions ----------

        /// <summary>
        /// Updates the UI based on the selected styles.
        /// </summary>
        /// <remarks>
        /// This method encapsulates some common UI changed based on the 3 possible combinations of Date and Time.
        /// The combinations are: Date and Time, Date only, and Time only.
        /// </remarks>
        private void UpdateUIDueToStyleChange()
        {
            // Each flag is true when its side is restricted to OnlyTime/NoTime or OnlyDate/NoDate.
            // The four branches choose the unit list: both true or both false give all units with
            // Days as default, only showDate gives time units with Hours as default, and only
            // showTime gives date units with Days as default.
            bool showTime = uxTime.TimeStyle == TimeSpecificationStyle.OnlyTime
                            || uxTime.TimeStyle == TimeSpecificationStyle.NoTime;
            bool showDate = uxDate.DateStyle == DateSpecificationStyle.OnlyDate
                            || uxDate.DateStyle == DateSpecificationStyle.NoDate;

            if (showTime && showDate)
            {
                // We want to adjust Date-Times
                uxApplyAdjustments.Text = Resources.DateArithmetic_DateTimeModification;
                uxAdjustmentControl.Initialize(operators, allUnits);
                uxAdjustmentControl.DefaultUnit = AttributeHelper.GetDisplayName<AdjustmentUnit>(AdjustmentUnit.Days);
            }
            else if (showDate)
            {
                // We want to adjust Times
                uxApplyAdjustments.Text = Resources.DateArithmetic_TimeModification;
                uxAdjustmentControl.Initialize(operators, timeUnits);
                uxAdjustmentControl.DefaultUnit = AttributeHelper.GetDisplayName<AdjustmentUnit>(AdjustmentUnit.Hours);
            }
            else if (showTime)
            {
                // We want to adjust Dates
                uxApplyAdjustments.Text = Resources.DateArithmetic_DateModification;
                uxAdjustmentControl.Initialize(operators, dateUnits);
                uxAdjustmentControl.DefaultUnit = AttributeHelper.GetDisplayName<AdjustmentUnit>(AdjustmentUnit.Days);
            }
            else
            {
                // We want to adjust Date-Times
                uxApplyAdjustments.Text = Resources.DateArithmetic_DateTimeModification;
                uxAdjustmentControl.Initialize(operators, allUnits);
                uxAdjustmentControl.DefaultUnit = AttributeHelper.GetDisplayName<AdjustmentUnit>(AdjustmentUnit.Days);
            }
        }

        /// <summary>
        /// Updates the UI based on the average heights of the components this token has
        /// </summary>
        private void UpdateLayout()
        {
            // Clearing the minimum size first lets ClientSize shrink below the previous minimum.
            MinimumSize = Size.Empty;
            // The date/time panel is sized to hold both controls stacked. For example, heights of
            // 50 and 40 with a 6-pixel vertical margin each give 102.
            int panelHeight = uxDate.Height
                             + uxDate.Margin.Vertical
                             + uxTime.Height
                             + uxTime.Margin.Vertical;

            uxDateTimeFlowPanelWithLabels.Size = new Size(uxDateTimeFlowPanelWithLabels.Size.Width, panelHeight);

            // minHeight tracks the running bottom edge as the checkbox and then the adjustment
            // container are placed below the panel.
            var minHeight = uxDateTimeFlowPanelWithLabels.Bottom + uxDateTimeFlowPanelWithLabels.Margin.Bottom;

            //applyadjustments
            uxApplyAdjustments.Top = minHeight + uxApplyAdjustments.Margin.Top;
            minHeight += uxApplyAdjustments.Margin.Vertical + uxApplyAdjustments.Height;

            //adjustment container
            uxAdjustmentContainer.Top = minHeight + uxAdjustmentContainer.Margin.Top;

            // The minimum allows only the adjustment container's top area, not its full current
            // height, so the user can shrink the form below the laid-out size.
            var minimumHeight = uxAdjustmentContainer.Top
                    + uxAdjustmentContainer.Margin.Vertical
                    + 20 //top panel height
                    + 13 //padding
                    + 6; //flatbutton addheight displacement

            minHeight += uxAdjustmentContainer.Margin.Vertical + uxAdjustmentContainer.Height;
                         

            minimumHeight += uxOK.Margin.Top + uxOK.Height + 12;
            // remainingHeights is the laid-out height: the adjustment container at full height,
            // then the OK button and a 12-pixel bottom gap.
            int remainingHeights = minHeight + uxOK.Margin.Top + uxOK.Height + 12;					         

            //client size
            uxAdjustmentContainer.Anchor &= ~AnchorStyles.Bottom;
            // The bottom anchor is dropped while setting ClientSize so the resize does not stretch
            // the adjustment container, then restored so later user resizing does.
            ClientSize = new Size(ClientSize.Width, remainingHeights);
            uxAdjustmentContainer.Anchor |= AnchorStyles.Bottom;

            // The difference between the window and client heights adds the non-client area to the
            // minimum size.
            int titleBarHeight = Height - ClientSize.Height;

            //min size
            MinimumSize = new Size(277, titleBarHeight + minimumHeight);
        }

        /// <summary>
        /// The control is unregistered from the help provider on every call, including when
        /// disposing is false. Components and the activity reference are released only when
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                this.activity = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region ---------- Designer Code ----------

        /// <summary>
        /// Designer-generated setup: creates the controls, applies localized resources, and wires
        /// the name TextChanged, checkbox, resize, help and error-indicator handlers. It also sets
        /// uxOK and uxCancel as the Accept and Cancel buttons, so Enter and Escape close the dialog
        /// with OK or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateDateTimeDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxApplyAdjustments = new System.Windows.Forms.CheckBox();
            this.uxAdjustmentContainer = new RtlPanel();
            this.uxAdjustmentControl = new AdjustDateTimeControl();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxErrorValidationStrip = new ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.uxNameContainer = new FlowPanel();
            this.uxName = new LfTextBox();
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxErrorWithName = new FlatButton();
            this.uxDateTimeFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxDate = new SpecifyDateControl();
            this.uxTime = new SpecifyTimeControl();
            this.uxDateLabel = new System.Windows.Forms.Label();
            this.uxTimeLabel = new System.Windows.Forms.Label();
            this.uxAdjustmentContainer.SuspendLayout();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxNameContainer.SuspendLayout();
            this.uxDateTimeFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxApplyAdjustments
            // 
            resources.ApplyResources(this.uxApplyAdjustments, "uxApplyAdjustments");
            this.uxApplyAdjustments.Name = "uxApplyAdjustments";
            this.uxApplyAdjustments.UseVisualStyleBackColor = true;
            this.uxApplyAdjustments.CheckedChanged += new System.EventHandler(this.ApplyAdjustments_CheckedChanged);
            // 
            // uxAdjustmentContainer
            // 
            resources.ApplyResources(this.uxAdjustmentContainer, "uxAdjustmentContainer");
            this.uxAdjustmentContainer.Controls.Add(this.uxAdjustmentControl);
            this.uxAdjustmentContainer.Name = "uxAdjustmentContainer";
            this.uxAdjustmentContainer.RightToLeftLayout = false;
            // 
            // uxAdjustmentControl
            // 
            resources.ApplyResources(this.uxAdjustmentControl, "uxAdjustmentControl");
            this.uxAdjustmentControl.Name = "uxAdjustmentControl";
            this.uxAdjustmentControl.ReadOnly = false;
            this.uxAdjustmentControl.RightToLeftLayout = false;
            this.uxAdjustmentControl.Resize += new System.EventHandler(this.AdjustmentControl_Resize);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.Help_Click);
            // 
            // uxErrorValidationStrip
            // 
            this.uxErrorValidationStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxErrorLabel});
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorValidationStrip, "uxErrorValidationStrip");
            // 
            // uxErrorLabel
            // 
            resources.ApplyResources(this.uxErrorLabel, "uxErrorLabel");
            this.uxErrorLabel.Name = "uxErrorLabel";
            // 
            // uxNameContainer
            // 
            resources.ApplyResources(this.uxNameContainer, "uxNameContainer");
            this.uxNameContainer.ArrangeByTabOrder = true;
            this.uxNameContainer.Controls.Add(this.uxName);
            this.uxNameContainer.Controls.Add(this.uxNameLabel);
            this.uxNameContainer.Controls.Add(this.uxErrorWithName);
            this.uxNameContainer.Name = "uxNameContainer";
            // 
            // uxName
            // 
            resources.ApplyResources(this.uxName, "uxName");
            this.uxName.Name = "uxName";
            this.uxName.UseInternalContextMenu = true;
            this.uxName.TextChanged += new System.EventHandler(this.HandleIsValidChanged);
            // 
            // uxNameLabel
            // 
            resources.ApplyResources(this.uxNameLabel, "uxNameLabel");
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxErrorWithName
            // 
            resources.ApplyResources(this.uxErrorWithName, "uxErrorWithName");
            this.uxErrorWithName.BorderColor = System.Drawing.Color.Black;
            this.uxErrorWithName.DisabledAlpha = ((byte)(200));
            this.uxErrorWithName.DisabledImage = null;
            this.uxErrorWithName.DisabledStyle = FlatButton.DisabledDrawStyle.Alpha;
            this.uxErrorWithName.DrawBorder = true;
            this.uxErrorWithName.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxErrorWithName.Image = null;
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.StretchImage = false;
            this.uxErrorWithName.TreatDoubleClicksAsTwoSingleClicks = true;
            this.uxErrorWithName.Click += new System.EventHandler(this.uxErrorWithName_Click);
            // 
            // uxDateTimeFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxDateTimeFlowPanelWithLabels, "uxDateTimeFlowPanelWithLabels");
            this.uxDateTimeFlowPanelWithLabels.Control1 = this.uxDate;
            this.uxDateTimeFlowPanelWithLabels.Control2 = this.uxTime;
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxDate);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxTime);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxDateLabel);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxTimeLabel);
            this.uxDateTimeFlowPanelWithLabels.Label1 = this.uxDateLabel;
            this.uxDateTimeFlowPanelWithLabels.Label2 = this.uxTimeLabel;
            this.uxDateTimeFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxDateTimeFlowPanelWithLabels.Name = "uxDateTimeFlowPanelWithLabels";
            // 
            // uxDate
            // 
            resources.ApplyResources(this.uxDate, "uxDate");
            this.uxDate.Name = "uxDate";
            this.uxDate.ReadOnly = false;
            this.uxDate.RightToLeftLayout = false;
            // 
            // uxTime
            // 
            resources.ApplyResources(this.uxTime, "uxTime");
            this.uxTime.Name = "uxTime";
            this.uxTime.ReadOnly = false;
            this.uxTime.RightToLeftLayout = false;
            // 
            // uxDateLabel
            // 
            resources.ApplyResources(this.uxDateLabel, "uxDateLabel");
            this.uxDateLabel.Name = "uxDateLabel";
            // 
            // uxTimeLabel
            // 
            resources.ApplyResources(this.uxTimeLabel, "uxTimeLabel");
            this.uxTimeLabel.Name = "uxTimeLabel";
            // 
            // CreateDateTimeDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxAdjustmentContainer);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxApplyAdjustments);
            this.Controls.Add(this.uxNameContainer);
            this.Controls.Add(this.uxDateTimeFlowPanelWithLabels);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateDateTimeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxAdjustmentContainer.ResumeLayout(false);
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxNameContainer.ResumeLayout(false);
            this.uxNameContainer.PerformLayout();
            this.uxDateTimeFlowPanelWithLabels.ResumeLayout(false);
            this.uxDateTimeFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
