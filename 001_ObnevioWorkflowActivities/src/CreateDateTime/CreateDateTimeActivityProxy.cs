/*
 * Design-time counterpart of CreateDateTimeActivity. It holds editable CreateDateTimeTokenProxy
 * entries and exposes them through the generic property accessors, XML persistence and validation.
 * It also reports each entry as a string token owned by this activity. Publish converts the
 * entries into CreateDateTimeToken objects and assigns them to the runtime Options property. When
 * a token elsewhere is renamed, every text field of every entry is rewritten. Validation reruns
 * when the activity's SafeName or the workflow's token set changes, through a TokensChanged
 * handler that Initialize adds and Uninitialize removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.CreateDateTime.UI;
using Obnevio.Workflow.Activities.CreateDateTime;
using Obnevio.Collections;
using Obnevio;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    [ProxyFor(typeof(CreateDateTimeActivity))]
    [SRDisplayName("DateArithmeticActivity_Name")]
    [SRDescription("DateArithmeticActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("dateArithmetic")]
    [System.ComponentModel.DefaultProperty(DateTimesPropertyName)]
    [HelpTopic("Date Token Calculator")]
    [CombinedPropertiesSummary(DateTimesPropertyName)]
    public class CreateDateTimeActivityProxy : Obnevio.Workflow.ComponentModel.ActivityProxyEx, Obnevio.Workflow.ComponentModel.IManageTokens,
        ITokenRenamedTarget, ITokenRenamedSource
    {
        protected const string OptionsPropertyName = "Options";
        protected const string DateTimesPropertyName = "DateTimes";

        /// <summary>
        /// Backing store for DateTimes. ReadProperties and WriteProperties persist it, and token
        /// renames replace its list.
        /// </summary>
        private CreateDateTimeActivityProxyOptions options = new CreateDateTimeActivityProxyOptions();

        public CreateDateTimeActivityProxy()
            : base()
        { }

        [Sortable(4)]
        [SRDisplayName("DateArithmeticActivity_Options_Name")]
        [EditControl(typeof(CreateDateTimeEditControl), false)]
        [ListSummary(UseExtraLine = true)]
        public List<CreateDateTimeTokenProxy> DateTimes
        {
            get { return options.DateTimes; }
            set
            {
                // Only a different list instance raises the change; editing the current list in
                // place raises no notification.
                if (!object.ReferenceEquals(options.DateTimes, value))
                {
                    List<CreateDateTimeTokenProxy> oldValue = options.DateTimes;
                    options.DateTimes = value;
                    this.OnPropertyChanged(DateTimesPropertyName, oldValue, value);
                }
            }
        }

        public override object GetProperty(string propertyName)
        {
            // DateTimes is handled here, and every other name falls through to the base accessors.
            // This keeps the generic property access and the typed property on the same storage.
            if (propertyName == DateTimesPropertyName)
            {
                return this.DateTimes;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == DateTimesPropertyName)
            {
                // A value that is not a List<CreateDateTimeTokenProxy> throws
                // InvalidCastException; null passes the cast.
                this.DateTimes = (List<CreateDateTimeTokenProxy>)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> strings = new List<string>(base.GetPropertyNames());
            strings.Add(DateTimesPropertyName);
            return strings.AsReadOnly();
        }

        public override void Publish(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // A local of the runtime options type, separate from the proxy's own options field
            // that the loop reads.
            CreateDateTimeActivityOptions options = new CreateDateTimeActivityOptions();
            foreach (CreateDateTimeTokenProxy token in this.options.DateTimes)
            {
                // Adjustments are copied into a new list only when they are present and switched
                // on. Otherwise the entry gets null, which makes Execute skip ApplyAdjustments for
                // it.
                options.DateTimes.Add(new CreateDateTimeToken(token.TokenName,
                    token.Date, token.Time,
                    ((token.Adjustments != null) && token.ApplyAdjustments) ? new List<Adjustment>(token.Adjustments) : null));
            }

            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        public override void Initialize(Obnevio.Workflow.ComponentModel.IWorkflow workflow)
        {
            base.Initialize(workflow);

            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    // Any change in the workflow's token set revalidates DateTimes, because
                    // references that were unresolved may now resolve, or the reverse.
                    tokenService.TokensChanged += new EventHandler(this.TokenService_TokensChanged);
                }
            }
        }

        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    // Removal with a new delegate works because delegates compare equal by target
                    // and method.
                    tokenService.TokensChanged -= new EventHandler(this.TokenService_TokensChanged);
                }
            }
        }

        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();

            if ((options != null) && (options.DateTimes != null))
            {
                foreach (CreateDateTimeTokenProxy token in options.DateTimes)
                {
                    // Each entry becomes a string-typed token scoped by this activity's SafeName,
                    // with custom meta types disallowed.
                    tokens.Add(new Token(this.SafeName, token.TokenName, typeof(string), null, false, token.MetaTypes,
                        TokenMetaFlags.DisallowCustomMetaTypes));
                }
            }

            return tokens;
        }

        #region ITokenRenamedSource/Target implementation

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool hasChanged = false;
            List<CreateDateTimeTokenProxy> newItemList = new List<CreateDateTimeTokenProxy>();

            // Builds a replacement list instead of editing in place, so unchanged entries keep
            // their instances.
            for (int i = 0; i < options.DateTimes.Count; ++i)
            {
                CreateDateTimeTokenProxy item = options.DateTimes[i];
                CreateDateTimeTokenProxy newItem;
                if (this.ReplaceSafeName(item, oldName, newName, part, data, out newItem))
                {
                    newItemList.Add(newItem);
                    hasChanged = true;
                }
                else
                {
                    newItemList.Add(item);
                }
            }

            if (hasChanged)
            {
                // Assigned to the field directly, which bypasses the DateTimes setter and its
                // change event. The calls below refresh the property, the description summary and
                // the validation errors.
                options.DateTimes = newItemList;
                this.NotifyPropertyRefresh(DateTimesPropertyName, true, false, true);
                Description.RefreshSummary();
                this.RefreshPropertyValidationErrors(DateTimesPropertyName);
            }
        }

        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == DateTimesPropertyName)
            {
                // Rename detection for DateTimes is left to ActivityTokenUtil comparing the old
                // and new lists; other properties report null.
                return ActivityTokenUtil.GetRenamedTokens(
                    this,
                    (List<CreateDateTimeTokenProxy>)oldValue,
                    (List<CreateDateTimeTokenProxy>)newValue);
            }
            return null;
        }

        #endregion

        #region XML serialization

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options are read after the base properties, in the same order WriteProperties writes
            // them.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }
        #endregion

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == DateTimesPropertyName)
            {
                // A missing or empty list is an error, and the per-entry checks are skipped.
                if ((options == null) ||
                    (options.DateTimes == null) ||
                    (options.DateTimes.Count == 0))
                {
                    collection.AddError(ActivityWarnings.Validation_DateArithmeticExpressionNotSet);
                    return;
                }

                string safeName = this.SafeName;
                // Full names of the tokens already in scope; the list grows as each entry is
                // checked.
                List<string> tokensInScope = ActivityTokenUtil.GetExistingTokenNames(this);

                foreach (CreateDateTimeTokenProxy item in options.DateTimes)
                {
                    if (item != null)
                    {
                        // An entry's own name joins the scope only after its references are
                        // checked. So an entry may refer to earlier entries, but a reference to
                        // its own or a later entry's token warns, matching the order of runtime
                        // evaluation.
                        List<TokenParserMatch> referencedTokenInfo = item.GetReferencedTokens();
                        foreach (TokenParserMatch tokenInfo in referencedTokenInfo)
                        {
                            // References are matched case-insensitively in the current culture,
                            // and an unresolved one is only a warning.
                            if (!tokensInScope.Contains(tokenInfo.TokenName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, tokenInfo.TokenName, item.TokenName);
                            }
                        }

                        string errMessage;
                        if (!ActivityTokenUtil.IsTokenUnique(this.SafeName, item.TokenName, tokensInScope, out errMessage))
                        {
                            collection.AddWarning(errMessage);
                        }

                        // add the current token to the tokensInScope so that the next item cannot use the same name
                        tokensInScope.Add(string.Format(Resources.TokenFullNameFormat, this.SafeName, item.TokenName));
                    }
                }

            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // Token full names include SafeName, so renaming the activity can change the
            // uniqueness and resolution results.
            if (property == "SafeName")
            {
                this.RefreshPropertyValidationErrors(DateTimesPropertyName);
            }
        }

        /// <summary>
        /// Rewrites token references in every stored date and time variant, not only the selected
        /// style, plus each adjustment value. If anything changed, it builds a new entry with the
        /// same name, styles, hour style and id; otherwise it returns the original.
        /// </summary>
        private bool ReplaceSafeName(CreateDateTimeTokenProxy item, string oldName, string newName,
            TokenRenamedPart part, object data, out CreateDateTimeTokenProxy newItem)
        {
            bool hasChanged = false;

            string newMonth;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsDate.Month, oldName, newName, part, data, out newMonth);

            string newDay;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsDate.Day, oldName, newName, part, data, out newDay);

            string newYear;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsDate.Year, oldName, newName, part, data, out newYear);

            string newNextDayOfWeekDate;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.NextDOWDate.Date, oldName, newName, part, data, out newNextDayOfWeekDate);

            string newNextMonthDate;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.NextMonthDate.Date, oldName, newName, part, data, out newNextMonthDate);

            string newTokenDate;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.TokenDate.Date, oldName, newName, part, data, out newTokenDate);

            string newHours;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsTime.Hours, oldName, newName, part, data, out newHours);

            string newMinutes;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsTime.Minutes, oldName, newName, part, data, out newMinutes);

            string newSeconds;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.ComponentsTime.Seconds, oldName, newName, part, data, out newSeconds);

            string newTokenTime;
            hasChanged |= ActivityTokenUtil.UpdateNameOfTokens(item.TokenTime.Time, oldName, newName, part, data, out newTokenTime);

            // The adjustment list is rebuilt on every call, but it only reaches a new entry when
            // hasChanged is true.
            List<Adjustment> newAdjustments = new List<Adjustment>();
            foreach (Adjustment adjust in item.Adjustments)
            {
                string adjustValue;
                if (ActivityTokenUtil.UpdateNameOfTokens(adjust.Value, oldName, newName, part, data, out adjustValue))
                {
                    newAdjustments.Add(new Adjustment(adjust.Operator, adjustValue, adjust.Unit));
                    hasChanged = true;
                }
                else
                {
                    newAdjustments.Add(adjust);
                }
            }

            if (hasChanged)
            {
                StringDate newStringDate = new StringDate(newTokenDate);
                NextDayOfWeekDate newNextDowDate = new NextDayOfWeekDate(item.NextDOWDate.NextDayOfWeek, newNextDayOfWeekDate);
                NextMonthDate newNextMonthDate2 = new NextMonthDate(item.NextMonthDate.NextMonth, newNextMonthDate);
                ComponentDate newComponentDate = new ComponentDate(newMonth, newDay, newYear);
                StringTime newStringTime = new StringTime(newTokenTime);
                ComponentTime newComponentTime = new ComponentTime(newHours, newMinutes, newSeconds, item.ComponentsTime.HourStyle, item.ComponentsTime.HourStyleText);
                // The new entry stores its adjustments as a read-only collection.
                newItem = new CreateDateTimeTokenProxy(item.TokenName,
                    item.DateStyle, item.TimeStyle, newStringDate, newNextDowDate, newNextMonthDate2, newComponentDate, newStringTime, newComponentTime,
                    newAdjustments.AsReadOnly(), item.TokenId);
            }
            else
            {
                newItem = item;
            }

            return hasChanged;
        }

        void TokenService_TokensChanged(object sender, EventArgs e)
        {
            this.RefreshPropertyValidationErrors(CreateDateTimeActivityProxy.DateTimesPropertyName);
        }
    }
}
