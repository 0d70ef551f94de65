/*
 * Runs an escalation branch that fires after a wait and can fire again a limited number of times.
 * The designer edits and checks the settings through TimerEventActivityProxy, which publishes them
 * to the runtime TimerEventActivity as its Options. When the parent subscribes, the activity
 * creates TimerEventData once. That object keeps a queue name, a subscription id and an execution
 * count across resubscriptions. Each subscription computes an expiry time, from the initial wait
 * on the first run and from the retry wait after that. It then adds a TimerSubscription to the
 * collection stored on the root activity, and Unsubscribe takes it out again by subscription id.
 * Execute and SetTimer share a count token that child activities can read.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Escalation.UI;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.UI;
using System.Xml;
using System.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Escalation
{
    # region TimerEventActivity class

    public class TimerEventActivity : SequenceActivity, IEventActivity, ISubscription
    {
        #region static properties

        /// <summary>
        /// Options carries the design-time settings published by the proxy. RuntimeData holds the
        /// per-instance state, which is created lazily in Subscribe.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(TimerEventOptions), typeof(TimerEventActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        internal const string OptionsPropertyName = "Options";
        internal const string RuntimeDataPropertyName = "RuntimeData";
        internal static DependencyProperty RuntimeDataProperty = DependencyProperty.Register(RuntimeDataPropertyName, typeof(TimerEventData), typeof(TimerEventActivity));

        #endregion

        #region public properties
        #region IEventActivity Members

        IComparable IEventActivity.QueueName
        {
            get { return this.RuntimeData.QueueName; }
        }

        #endregion

        #region ISubscription Members

        Guid ISubscription.SubscriptionId
        {
            get { return this.RuntimeData == null ? Guid.Empty : this.RuntimeData.SubscriptionId; }
            set { this.RuntimeData.SubscriptionId = value; }
        }

        #endregion

        public TimerEventOptions Options
        {
            get { return (TimerEventOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        internal TimerEventData RuntimeData
        {
            get { return (TimerEventData)GetValue(RuntimeDataProperty); }
            set { SetValue(RuntimeDataProperty, value); }
        }

        #endregion

        #region Constructor

        public TimerEventActivity()
        {
        }

        #endregion

        #region activity Methods

        /// <summary>
        /// Called each time the parent listens for the event. RuntimeData is created only on the
        /// first call, so the queue name and subscription id stay the same across every retry of
        /// this instance.
        /// </summary>
        void IEventActivity.Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            // The queue name is taken from the parent event activity. It is only read when
            // RuntimeData is still null.
            IEventActivity eventActivity = parentContext.Activity as IEventActivity;
            if (this.RuntimeData == null)
            {
                this.RuntimeData = new TimerEventData();
                this.RuntimeData.QueueName = new QueueName(eventActivity.QueueName);
                this.RuntimeData.SubscriptionId = Guid.NewGuid();
            }

            ITokenService tokenService = ActivityUtils.GetTokenService(parentContext);

            // When the count text resolves to nothing, the integer default of 1 is used, which
            // allows one timer.
            int maxExecutionCount = GetTimerValue(tokenService, this, this.Options.RepeatOptions.MaximumExecutionCount, 1);
            // The first execution always runs. Later ones run only when retrying is enabled. For
            // example, with retrying on and a maximum of "2", count 0 sets a timer and becomes 1,
            // count 1 sets another and becomes 2, and count 2 sets none.
            bool retry = this.RuntimeData.ExecutionCount == 0 || this.Options.RepeatOptions.RetryMultipleTimes;

            // The count is increased after SetTimer. SetTimer therefore sees 0 on the first pass,
            // which selects the initial wait.
            if (retry && this.RuntimeData.ExecutionCount < maxExecutionCount)
            {
                SetTimer(tokenService, this, parentContext);
                this.RuntimeData.IncrementCount();
            }
        }

        /// <summary>
        /// Reads the count token written by SetTimer and stores it again plus one before the
        /// children run. SetTimer writes the count before it was increased, so children see 1 on
        /// the first firing, 2 on the second, and so on.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // increment the count
            ResolveTokenOptions options = new ResolveTokenOptions(TokenParser.CreateToken(tokenService.FormatActivityToken(executionContext.Activity, "Current Count")), executionContext.Activity, false, ResolveTokenMethod.Variables);
            ResolveTokenResults results = tokenService.ResolveTokens(options);

            // If the token does not resolve to an int, it is left as it is and the children run
            // anyway.
            if (results.ResultValue is int)
            {
                tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "TimerEventOptions_CurrentCountToken", (int)results.ResultValue + 1);
            }
            return base.Execute(executionContext);
        }

        /// <summary>
        /// Removes this instance's timer from the root activity's collection by subscription id.
        /// When RuntimeData was never created there is nothing to remove.
        /// </summary>
        void IEventActivity.Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            Activity rootActivity = ActivityUtils.GetRootActivity(this);
            TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)rootActivity.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            if (this.RuntimeData != null)
            {
                timerCollection.Remove(this.RuntimeData.SubscriptionId);
            }
        }

        protected override void OnClosed(IServiceProvider provider)
        {
            // Call RemoveProperty to make sure that the previous designer state is NOT re-used. We need to
            // get back to a default designer state. When the activity is re-loaded (and a new designer is
            // created) we need to start with a fresh state.
            this.RemoveProperty(TimerEventActivity.RuntimeDataProperty);
            base.OnClosed(provider);
        }

        #endregion

        #region methods

        /// <summary>
        /// Works out when the timer expires and registers it. An expiry time of DateTime.MinValue
        /// is kept when no case below sets one.
        /// </summary>
        private static void SetTimer(ITokenService tokenService, TimerEventActivity timerActivity, ActivityExecutionContext context)
        {

            DateTime expirationTime = DateTime.MinValue;
            // The first execution uses InitialWait. Every later one uses the retry wait and its
            // unit.
            bool isFirstExecution = timerActivity.RuntimeData.ExecutionCount == 0;

            // store the count in a token
            tokenService.SetTokenValue(Resources.ResourceManager, timerActivity, "TimerEventOptions_CurrentCountToken", timerActivity.RuntimeData.ExecutionCount);

            // determine the timer length
            if(isFirstExecution)
            {
                // first execution uses initial wait
                DurationInformation initialWait = timerActivity.Options.InitialWait;
                IHolidayService holidayService = null;
                // A holiday service is looked up only for a relative wait that excludes weekends
                // and holidays. A specific date and time is used as given.
                if (!initialWait.UseSpecificDateTime && initialWait.ExcludeWeekendsAndHolidays)
                    holidayService = RuntimeUtils.GetHolidayService(context);
                expirationTime = DurationInformationHelper.GetExpiration(initialWait, tokenService, holidayService, timerActivity);
            }
            else
            {
                // user repeat wait
                string textValue = timerActivity.Options.RepeatOptions.WaitTime;
                // WaitTime is resolved from tokens and parsed according to this unit. Any
                // exception while parsing is wrapped and rethrown as an invalid-operation error.
                UnitsOfTime unitType = timerActivity.Options.RepeatOptions.WaitTimeUnit;
                Nullable<TimeSpan> timeSpan = new Nullable<TimeSpan>();

                try
                {
                    switch (unitType)
                    {
                        case UnitsOfTime.Seconds:
                            double seconds = GetTimerValue(tokenService, timerActivity, textValue, 0.0D);
                            timeSpan = new Nullable<TimeSpan>(TimeSpan.FromSeconds(seconds));
                            break;
                        case UnitsOfTime.Minutes:
                            double minutes = GetTimerValue(tokenService, timerActivity, textValue, 0.0D);
                            timeSpan = new Nullable<TimeSpan>(TimeSpan.FromMinutes(minutes));
                            break;
                        case UnitsOfTime.Hours:
                            double hours = GetTimerValue(tokenService, timerActivity, textValue, 0.0D);
                            timeSpan = new Nullable<TimeSpan>(TimeSpan.FromHours(hours));
                            break;
                        case UnitsOfTime.Days:
                            double days = GetTimerValue(tokenService, timerActivity, textValue, 0.0D);
                            timeSpan = new Nullable<TimeSpan>(TimeSpan.FromDays(days));
                            break;
                        case UnitsOfTime.Weeks:
                            double weeks = GetTimerValue(tokenService, timerActivity, textValue, 0.0D);
                            // Weeks are turned into days, so "2" weeks gives
                            // TimeSpan.FromDays(14).
                            timeSpan = new Nullable<TimeSpan>(TimeSpan.FromDays(weeks * 7.0D));
                            break;
                        case UnitsOfTime.DateTime:
                            // A DateTime unit sets the expiry time directly and leaves timeSpan
                            // empty, so the holiday adjustment below does not apply to it.
                            expirationTime = GetTimerValue(tokenService, timerActivity, textValue, DateTime.MinValue).ToUniversalTime();
                            break;
                        case UnitsOfTime.TimeSpan:
                            timeSpan = new Nullable<TimeSpan>(GetTimerValue(tokenService, timerActivity, textValue, TimeSpan.Zero));
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw WER.NewInvalidOperationException(WFErr.ArgumentNotValid, e);
                }

                // For example, WaitTime "1.5" with unit Hours gives 90 minutes. That span is added
                // to the current UTC time, or given to the holiday service when weekends and
                // holidays are excluded.
                if (timeSpan.HasValue)
                {
                    if (timerActivity.Options.RepeatOptions.ExcludeWeekendsAndHolidays)
                    {
                        try
                        {
                            // The holiday service counts the span forward from local DateTime.Now,
                            // and its result is converted to UTC to match the other branches.
                            IHolidayService holidayService = context.GetService<IHolidayService>();
                            if (holidayService != null)
                                expirationTime = holidayService.CalculateDateTimeForDuration(timeSpan.Value, DateTime.Now).ToUniversalTime();
                            else
                                throw WER.NewInvalidOperationException(WFErr.ServiceMissing, typeof(IHolidayService).FullName);
                        }
                        catch (Exception e)
                        {
                            // A missing or failing holiday service does not stop the workflow. The
                            // error is only tracked, and the plain span is used instead.
                            timerActivity.TrackData("{21}", e);
                            expirationTime = DateTime.UtcNow.Add(timeSpan.Value);
                        }
                    }
                    else
                    {
                        expirationTime = DateTime.UtcNow.Add(timeSpan.Value);
                    }
                }
            }

            // Create a subscription and enter it into the business processes time collection
            TimerSubscription subscription = new TimerSubscription(timerActivity.RuntimeData.QueueName, timerActivity.RuntimeData.SubscriptionId, timerActivity.WorkflowInstanceId, expirationTime);
            
            // All timers of a workflow instance share one collection stored on the root activity.
            // Unsubscribe removes entries from the same collection.
            TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)ActivityUtils.GetRootActivity(timerActivity).GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);

            timerCollection.Add(subscription);
        }

        /// <summary>
        /// Resolves tokens in textValue and parses the result as a double. Empty text is tracked as
        /// an error and returns defaultValue. Otherwise it tries, in order, invariant decimal,
        /// invariant hex, current-culture decimal and current-culture hex, and the first success
        /// wins. When all four fail, the error is tracked and the value left by the last attempt is
        /// returned.
        /// </summary>
        private static double GetTimerValue(ITokenService service, TimerEventActivity timerActivity, string textValue, double defaultValue)
        {
            double ret = defaultValue;
            string stringValue = service.ResolveTokens(timerActivity, null, textValue, true);
            if (String.IsNullOrEmpty(stringValue))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.TokenNotSet, textValue);
                timerActivity.TrackData("{21}", e);
            }
            else if (!double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out ret) &&
                !TryParseHexDouble(stringValue, CultureInfo.InvariantCulture, out ret) &&
                !double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out ret) &&
                !TryParseHexDouble(stringValue, CultureInfo.CurrentCulture, out ret))
            {
                // A conversion failure is only tracked, not thrown, so the timer is still set with
                // whatever value ret holds.
                Exception e = WER.NewInvalidOperationException(WFErr.ValueConversionFailed, stringValue);
                timerActivity.TrackData("{21}", e);
            }
            return ret;
        }

        /// <summary>
        /// Parses text as a hexadecimal integer and widens it to double, so "1A" gives 26.0. When
        /// parsing fails, the long out value is 0, so result is also 0.
        /// </summary>
        private static bool TryParseHexDouble(string stringValue, IFormatProvider provider, out double result)
        {
            long value;
            bool parsed = long.TryParse(stringValue, NumberStyles.HexNumber, provider, out value);
            result = value;
            return parsed;
        }

        /// <summary>
        /// The integer version follows the same order as the double version, trying decimal and
        /// then hex, first in the invariant culture and then in the current one. Because
        /// int.TryParse writes its out value on every attempt, ret holds the last attempt's result
        /// and not defaultValue when all four fail.
        /// </summary>
        private static int GetTimerValue(ITokenService service, TimerEventActivity timerActivity, string textValue, int defaultValue)
        {
            int ret = defaultValue;
            string stringValue = service.ResolveTokens(timerActivity, null, textValue, true);
            if (String.IsNullOrEmpty(stringValue))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.TokenNotSet, textValue);
                timerActivity.TrackData("{21}", e);
            }
            else if (!int.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out ret) &&
                !int.TryParse(stringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret) &&
                !int.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out ret) &&
                !int.TryParse(stringValue, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out ret))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.ValueConversionFailed, stringValue);
                timerActivity.TrackData("{21}", e);
            }
            return ret;
        }

        /// <summary>
        /// Dates are tried with the current culture first and then the invariant culture. Unzoned
        /// input is assumed local and converted to UTC.
        /// </summary>
        private static DateTime GetTimerValue(ITokenService service, TimerEventActivity timerActivity, string textValue, DateTime defaultValue)
        {
            DateTime ret = defaultValue;
            string stringValue = service.ResolveTokens(timerActivity, null, textValue, true);
            if (String.IsNullOrEmpty(stringValue))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.TokenNotSet, textValue);
                timerActivity.TrackData("{21}", e);
                // Empty text returns the default without converting it to UTC.
                return ret;
            }
            else if (!DateTime.TryParse(stringValue, CultureInfo.CurrentCulture, DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AssumeLocal, out ret) &&
                !DateTime.TryParse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AssumeLocal, out ret))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.ValueConversionFailed, stringValue);
                timerActivity.TrackData("{21}", e);
            }
            return ret.ToUniversalTime();
        }

        /// <summary>
        /// Accepts only the standard TimeSpan format, such as "1.02:30:00" for one day, two hours
        /// and thirty minutes.
        /// </summary>
        private static TimeSpan GetTimerValue(ITokenService service, TimerEventActivity timerActivity, string textValue, TimeSpan defaultValue)
        {
            TimeSpan ret = defaultValue;
            string stringValue = service.ResolveTokens(timerActivity, null, textValue, true);
            if (String.IsNullOrEmpty(stringValue))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.TokenNotSet, textValue);
                timerActivity.TrackData("{21}", e);
            }
            else if (!TimeSpan.TryParse(stringValue, out ret))
            {
                Exception e = WER.NewInvalidOperationException(WFErr.ValueConversionFailed, stringValue);
                timerActivity.TrackData("{21}", e);
            }
            return ret;
        }
        #endregion


    }

    # endregion

    /// <summary>
    /// Design-time counterpart of TimerEventActivity. It edits InitialWait and RetryOptions inside
    /// one TimerEventOptions, validates and summarises them, rewrites renamed tokens inside them,
    /// and reads and writes them as XML. Publish copies the options to the runtime activity's
    /// Options property.
    /// </summary>
    [ProxyFor(typeof(TimerEventActivity))]
    [SRDisplayName("TimerEventActivity_Name")]
    [SRDescription("TimerEventActivity_Desc")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [SRBitmap("branchTimeEvent")]
    [Obnevio.ComponentModel.HelpTopic("Escalation Branches")]
    [DefaultProperty(OptionsPropertyName)]
    [SRManagedToken("TimerEventOptions_CurrentCountToken", typeof(int), true, MetaTypes = TokenMetaTypes.Dynamic, VisibleToChildren = true, VisibleToSelf = false)]
    [ActivityUI(typeof(TimerActivityUI))]
    [CombinedPropertiesSummary(InitialWaitPropertyName, RetryOptionsPropertyName)]
    [System.ComponentModel.Designer(typeof(TimerEventValidator), typeof(LFValidatorBase))]
    public class TimerEventActivityProxy : CompositeActivityProxyEx, Obnevio.Workflow.ComponentModel.ITokenRenamedTarget, Obnevio.Workflow.Activities.UI.DurationEditControl.IDesigner
    {
        #region protected members

        protected const string OptionsPropertyName = "Options";
        protected const string InitialWaitPropertyName = "InitialWait";
        protected const string RetryOptionsPropertyName = "RetryOptions";

        #endregion

        #region private members

        /// <summary>
        /// Both exposed properties read from and write to this one object. A token rename replaces
        /// it as a whole.
        /// </summary>
        private TimerEventOptions options = new TimerEventOptions();

        #endregion

        #region public properties

        /// <summary>
        /// An escalation branch runs only if its timer fires, so it is never reported as certain to
        /// run.
        /// </summary>
        [Browsable(false)]
        public override bool IsGuaranteedToRun
        {
            get
            {
                return false;
            }
        }

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                return ChildrenExecutionStyle.Sequential;
            }
        }

        // Custom property for our UI
        [Sortable(10)]
        [SRDisplayName("TimerEventActivity_InitialWait_Name")]
        [EditControl(typeof(DurationEditControl), false)]
        [SRDurationSummary("EscalateOn", "EscalateAfter")]
        public DurationInformation InitialWait
        {
            get
            {
                return options.InitialWait;
            }
            set
            {
                // The old value is captured before assignment so that the change notification
                // carries both values.
                DurationInformation oldValue = options.InitialWait;
                options.InitialWait = value;
                OnPropertyChanged(InitialWaitPropertyName, oldValue, value);
            }
        }

        // Custom property for our UI
        [Sortable(20)]
        [SRDisplayName("TimerEventActivity_RetryOptions_Name")]
        [EditControl(typeof(EscalationRetryEditControl), false)]
        [EscalationRetryOptionsSummary]
        public EscalationRetryOptions RetryOptions
        {
            get
            {
                return options.RepeatOptions;
            }
            set
            {
                EscalationRetryOptions oldValue = options.RepeatOptions;
                options.RepeatOptions = value;
                OnPropertyChanged(RetryOptionsPropertyName, oldValue, value);
            }
        }

        protected TimerEventOptions Options
        {
            get
            {
                return options;
            }
        }

        #endregion
        #region constructor

        public TimerEventActivityProxy()
        {
            // The designer only accepts this activity under an EventSequenceProxy.
            AddAllowedParentType(typeof(EventSequenceProxy));
        }

        #endregion

        #region static methods

        /// <summary>
        /// Updates tokens to rename a token within an activity proxy.
        /// </summary>
        public static bool UpdateNameOfTokens(TimerEventOptions options, string oldSafeName, string newSafeName, TokenRenamedPart part, object data, out TimerEventOptions newOptions)
        {
            // if we don't find one, then we can just say we didn't find any
            bool foundToken = false;
            string days;
            // The non-short-circuit |= makes every field go through the rename, even after an
            // earlier one has matched. Otherwise a token used in several fields would only be
            // renamed in the first one.
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.InitialWait.Days, oldSafeName, newSafeName, part, data, out days);
            string hours;
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.InitialWait.Hours, oldSafeName, newSafeName, part, data, out hours);
            string minutes;
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.InitialWait.Minutes, oldSafeName, newSafeName, part, data, out minutes);
            string specifedDateTime;
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.InitialWait.SpecifiedDateTime, oldSafeName, newSafeName, part, data, out specifedDateTime);
            string waitTime;
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.RepeatOptions.WaitTime, oldSafeName, newSafeName, part, data, out waitTime);
            string maxExecutionCount;
            foundToken |= ActivityTokenUtil.UpdateNameOfTokens(options.RepeatOptions.MaximumExecutionCount, oldSafeName, newSafeName, part, data, out maxExecutionCount);
            
            if (foundToken)
            {
                // Only when a token matched is a new options object built. The rewritten duration
                // fields, wait time and count are set on it. With no match, the same instance is
                // returned unchanged.
                newOptions = options.Clone();
                // UseSpecificDateTime and ExcludeWeekendsAndHolidays carry no tokens, so they are
                // copied from the old InitialWait.
                newOptions.InitialWait = new DurationInformation(options.InitialWait.UseSpecificDateTime, days, hours, minutes, options.InitialWait.ExcludeWeekendsAndHolidays, specifedDateTime);
                newOptions.RepeatOptions.WaitTime = waitTime;
                newOptions.RepeatOptions.MaximumExecutionCount = maxExecutionCount;
            }
            else
            {
                newOptions = options;
            }

            return foundToken;
        }
        #endregion

        #region public methods

        public override object GetProperty(string name)
        {
            if (name == InitialWaitPropertyName)
                return this.InitialWait;
            if (name == RetryOptionsPropertyName)
                return this.RetryOptions;
            return base.GetProperty(name);
        }

        public override bool SetProperty(string name, object value)
        {
            if (name == InitialWaitPropertyName)
            {
                InitialWait = (DurationInformation)value;
                return true;
            }
            if (name == RetryOptionsPropertyName)
            {
                RetryOptions = (EscalationRetryOptions)value;
                return true;
            }

            return base.SetProperty(name, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(InitialWaitPropertyName);
            names.Add(RetryOptionsPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Only the combined Options object is handed to the runtime activity, not the two
            // separate properties.
            publisher.AssignToProperty(this, OptionsPropertyName, Options);
        }

        /// <summary>
        /// Only InitialWait gets checks of its own here, and the base validation runs for every
        /// property afterwards. Each message takes the next index, starting at 100, so several
        /// problems in one wait get distinct indexes.
        /// </summary>
        protected override void ValidateProperty(string propertyName, Obnevio.Workflow.ComponentModel.IValidationErrorCollection collection)
        {
            if (propertyName == InitialWaitPropertyName)
            {
                DurationInformation initialWait = this.InitialWait;
                string message;
                int errorIndex = 100;
                // A specific date is checked as a date and time and may produce a warning instead
                // of an error. A relative wait checks the days, hours and minutes strings
                // separately.
                if (initialWait.UseSpecificDateTime)
                {
                    // Validate the date and time entered
                    bool isWarning;
                    if (!ValidationUtility.ValidateDateTime(initialWait.SpecifiedDateTime, true, true, false, out message, out isWarning))
                    {
                        if (isWarning)
                            collection.AddWarning(message, errorIndex++);
                        else
                            collection.AddError(message, errorIndex++);
                    }
                }
                else
                {
                    // add validation for each time component
                    if (!ValidationUtility.ValidateDurationComponentString(initialWait.Days, Resources.AlternativeRouting_TimeoutDuration_Name, CommonWorkflowStrings.Duration_Days, out message))
                        collection.AddError(message, errorIndex++);
                    if (!ValidationUtility.ValidateDurationComponentString(initialWait.Hours, Resources.AlternativeRouting_TimeoutDuration_Name, CommonWorkflowStrings.Duration_Hours, out message))
                        collection.AddError(message, errorIndex++);
                    if (!ValidationUtility.ValidateDurationComponentString(initialWait.Minutes, Resources.AlternativeRouting_TimeoutDuration_Name, CommonWorkflowStrings.Duration_Minutes, out message))
                        collection.AddError(message, errorIndex++);
                }
            }
            base.ValidateProperty(propertyName, collection);
        }        

        #endregion

        #region IDurationEditControlDesignerExtensions Members

        string Obnevio.Workflow.Activities.UI.DurationEditControl.IDesigner.DateInstructions
        {
            get { return string.Format(CultureInfo.CurrentCulture, "{0}:", Summaries.EscalateOn); }
        }

        string Obnevio.Workflow.Activities.UI.DurationEditControl.IDesigner.TimeInstructions
        {
            get { return string.Format(CultureInfo.CurrentCulture, "{0}:", Summaries.EscalateAfter); }
        }

        #endregion

        #region ITokenRenameTarget Members
        void Obnevio.Workflow.ComponentModel.ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            TimerEventOptions newOptions;
            // The options are replaced and refreshed only when a token actually matched, so
            // unrelated renames cause no designer notification.
            if (UpdateNameOfTokens(this.options, oldName, newName, part, data, out newOptions))
            {
                this.options = newOptions;
                this.NotifyPropertyRefresh(OptionsPropertyName, false, true, true);
                // ITokenRenameTarget doesn't notify when OnPropertyChanged is updated
                // so we must refresh the description.
                base.Description.RefreshSummary();
            }
        }
        #endregion

        #region Read/Write properties

        /// <summary>
        /// Options are read after the base properties and written after them in WriteProperties.
        /// The two methods must keep the same order to read back what was written.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            this.Options.ReadXml(reader, null, this);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.Options.WriteXml(writer, this);
        }

        #endregion

        private string GetUnitString(UnitsOfTime unit)
        {
            if (unit == UnitsOfTime.Minutes) return Resources.TimerEventActivity_Minutes;
            else if (unit == UnitsOfTime.Hours) return Resources.TimerEventActivity_Hours;
            else if (unit == UnitsOfTime.Days) return Resources.TimerEventActivity_Days;
            else if (unit == UnitsOfTime.Weeks) return Resources.TimerEventActivity_Weeks;
            else return string.Empty;
        }
    }

    /// <summary>
    /// Per-instance runtime state, kept on the activity through RuntimeDataProperty and marked
    /// serializable so it persists with the workflow. OnClosed removes it, so a reloaded activity
    /// starts without it.
    /// </summary>
    [Serializable]
    internal class TimerEventData
    {
        #region private members

        private Guid eventSubscriptionId = Guid.Empty;
        private int executionCount = 0;
        private Obnevio.Workflow.Runtime.QueueName queueName;

        #endregion

        #region public properties

        /// <summary>
        /// The count has no setter. It starts at 0 and only grows through IncrementCount, which
        /// Subscribe calls once for each timer it sets.
        /// </summary>
        public int ExecutionCount
        {
            get { return this.executionCount; }
        }

        public Obnevio.Workflow.Runtime.QueueName QueueName
        {
            get { return queueName; }
            set { this.queueName = value; }
        }

        public Guid SubscriptionId
        {
            get { return this.eventSubscriptionId; }
            set { this.eventSubscriptionId = value; }
        }

        #endregion

        #region public methods

        public void IncrementCount()
        {
            this.executionCount = this.executionCount + 1;
        }


        #endregion
    }
}
