/*
 * Wraps each summary attribute base class so that its text properties hold resource keys when the
 * attribute is declared and are replaced with localized strings through SummaryResources the first
 * time an overridden getter is read. A private replaced flag in each class makes that lookup
 * happen only once per instance; after it, the base properties hold the localized text. The lookup
 * reads whatever the properties hold at that moment, so named properties set on the attribute take
 * effect only if they are set before the first read. Setters write straight to the base and do not
 * clear the flag, so a key set after the first read is not looked up. When
 * UseCommonWorkflowResources is set, lookups go to CommonWorkflowSR, and some classes add a ":
 * {0}" placeholder when the looked-up text has none.
 */
using System;
using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The constructor arguments are resource keys for the true, false and null texts, or, through
    /// the single-argument constructor, a format key used in format-only mode.
    /// </summary>
    internal class SRBooleanSummaryAttribute : BooleanSummaryAttribute
    {
        private bool replaced;

        public SRBooleanSummaryAttribute(string trueValueID, string falseValueID)
            : base(trueValueID, falseValueID)
        {
        }

        public SRBooleanSummaryAttribute(string trueValueID, string falseValueID, string nullValueID)
            : base(trueValueID, falseValueID, nullValueID)
        {
        }

        public SRBooleanSummaryAttribute(string format)
            : base(format)
        {
        }

        public sealed override string Format
        {
            get
            {
                // In format-only mode the format itself is a resource key.
                if (FormatOnly)
                {
                    CheckReplacement();
                }
                // When FormatOnly is false, reading Format does not start the lookup and returns
                // the stored format.
                return base.Format;
            }
            set
            {
                base.Format = value;
            }
        }

        public sealed override string TrueValue
        {
            get
            {
                CheckReplacement();
                return base.TrueValue;
            }
            protected set
            {
                base.TrueValue = value;
            }
        }

        public sealed override string FalseValue
        {
            get
            {
                CheckReplacement();
                return base.FalseValue;
            }
            protected set
            {
                base.FalseValue = value;
            }
        }

        public sealed override string NullValue
        {
            get
            {
                CheckReplacement();
                return base.NullValue;
            }
            protected set
            {
                base.NullValue = value;
            }
        }

        /// <summary>
        /// All three texts are looked up together, whichever getter runs first; because GetString
        /// returns an empty string for a null or empty key, an unset NullValue reads back as ""
        /// after the lookup.
        /// </summary>
        private void CheckReplacement()
        {
            if (!replaced)
            {
                base.TrueValue = SummaryResources.GetString(base.TrueValue);
                base.FalseValue = SummaryResources.GetString(base.FalseValue);
                base.NullValue = SummaryResources.GetString(base.NullValue);
                if (FormatOnly)
                {
                    // In format-only mode the format key is looked up in the same single pass.
                    base.Format = SummaryResources.GetString(base.Format);
                }
                replaced = true;
            }
        }
    }

    /// <summary>
    /// formatID is a resource key; propertyNames are passed unchanged to the base class.
    /// </summary>
    internal class SRFormatSummaryAttribute : FormatSummaryAttribute
    {
        private bool replaced;

        public SRFormatSummaryAttribute(string formatID, params string[] propertyNames)
            : base(formatID, propertyNames)
        {
            // Empty-value text is localized by default; a named argument on the attribute can turn
            // this off.
            this.LocalizeEmptyValueReplacement = true;
        }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        public bool LocalizeEmptyValueReplacement
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether to lookup the [Format] and EmptyValueReplacement [using CommonWorkflowSR.GetString]. 
        /// </summary>
        /// <value>
        /// 	<c>true</c> to look up the values in the common workflow resources; otherwise, <value>false</value>.
        /// </value>
        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        /// <summary>When true, the summary line starts with a bullet ("• ").</summary>
        public bool IncludeBulletPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Reading EmptyValueReplacement starts the same one-time lookup as reading Format, so both
        /// end up localized whichever is read first.
        /// </summary>
        public override string EmptyValueReplacement
        {
            get
            {
                CheckReplacement();
                return base.EmptyValueReplacement;
            }
            set
            {
                base.EmptyValueReplacement = value;
            }
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                // An empty format key is left as it is instead of being turned into an empty
                // lookup result.
                if (!string.IsNullOrEmpty(base.Format))
                {
                    base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                    // A common resource is a label ("Subject"), shown before the value as ConditionSummaryAttribute shows one.
                    if (this.UseCommonWorkflowResources && !base.Format.Contains("{0}"))
                        base.Format += ": {0}";
                }
                // The bullet is added after the lookup and the label suffix; a null format becomes
                // "• {0}", while an empty string stays empty under ?? and becomes just "• ".
                if (this.IncludeBulletPoint)
                {
                    base.Format = "• " + (base.Format ?? "{0}");
                }
                // The empty-value text is looked up only when it is set and
                // LocalizeEmptyValueReplacement is true.
                if (!string.IsNullOrEmpty(base.EmptyValueReplacement) && this.LocalizeEmptyValueReplacement)
                {
                    base.EmptyValueReplacement = SummaryResources.GetString(base.EmptyValueReplacement, this.UseCommonWorkflowResources);
                }
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Format and ItemFormat are resource keys that are looked up once, on the first read of
    /// either.
    /// </summary>
    internal class SRListSummaryAttribute : ListSummaryAttribute
    {
        private bool replaced;

        public SRListSummaryAttribute(string formatID)
            : base(formatID)
        { }

        public SRListSummaryAttribute(string formatID, string itemFormatID)
            : base(formatID, itemFormatID)
        { }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        public override string ItemFormat
        {
            get
            {
                CheckReplacement();
                return base.ItemFormat;
            }
            protected set
            {
                base.ItemFormat = value;
            }
        }

        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                // Format is always looked up, so an unset key becomes ""; the Length check keeps
                // an empty format from getting the label suffix. Example: a common label "Items"
                // becomes "Items:", a line break, and then {0}, which puts the list on its own
                // line.
                base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                if (this.UseCommonWorkflowResources && base.Format.Length > 0 && !base.Format.Contains("{0}"))
                    base.Format += ":" + Environment.NewLine + "{0}";
                // ItemFormat is looked up in the same pass; an unset item format becomes "".
                base.ItemFormat = SummaryResources.GetString(base.ItemFormat, this.UseCommonWorkflowResources);
                replaced = true;
            }
        }
    }

    /// <summary>
    /// The summaries array is localized only when the three-argument constructor received one;
    /// otherwise the base class's Summaries are left unchanged.
    /// </summary>
    internal class SREnumSummaryAttribute : EnumSummaryAttribute
    {
        private bool replaced;
        private bool summariesArrayWasSpecified;

        public SREnumSummaryAttribute(Type enumerationType)
            : base(enumerationType)
        { }

        public SREnumSummaryAttribute(Type enumerationType, object[] choices)
            : base(enumerationType, choices)
        { }

        public SREnumSummaryAttribute(Type enumerationType, object[] choices, string[] summaries)
            : base(enumerationType, choices, summaries)
        {
            // Recorded at construction because, after that, the Summaries getter cannot tell
            // passed-in keys from other entries.
            this.summariesArrayWasSpecified = summaries != null;
        }

        public override string[] Summaries
        {
            get
            {
                CheckReplacement();
                return base.Summaries;
            }
            protected set
            {
                base.Summaries = value;
            }
        }

        public override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            set
            {
                base.Format = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to lookup the [Format] and the [Summaries] [using CommonWorkflowSR.GetString].
        /// </summary>
        /// <value>
        /// 	<c>true</c> to look up the values in the common workflow resources; otherwise, <value>false</value>.
        /// </value>
        /// <remarks>For additional comments, see <see cref="SRFormatSummaryAttribute.UseCommonWorkflowResources"/></remarks>
        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                if (!string.IsNullOrEmpty(base.Format))
                {
                    base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                }
                if (this.summariesArrayWasSpecified)
                {
                    for (int i = 0; i < base.Summaries.Length; i++)
                    {
                        // Each entry is replaced in place in the array the base property returns,
                        // so the change is seen by every later read of Summaries.
                        base.Summaries[i] = SummaryResources.GetString(base.Summaries[i], this.UseCommonWorkflowResources);
                    }
                }
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Every constructor turns on all three Localize flags; each can be turned off separately.
    /// Unlike most of the other classes here, lookups always use the Summaries resource set, never
    /// the common workflow resources.
    /// </summary>
    internal class SRFlagsEnumSummaryAttribute : FlagsEnumSummaryAttribute
    {
        private bool replaced;
        private bool summariesArrayWasSpecified;

        public SRFlagsEnumSummaryAttribute(Type enumerationType)
            : base(enumerationType)
        {
            this.LocalizeFormat = true;
            this.LocalizePrefixText = true;
            this.LocalizeSummaries = true;
        }

        public SRFlagsEnumSummaryAttribute(Type enumerationType, object[] choices)
            : base(enumerationType, choices)
        {
            this.LocalizeFormat = true;
            this.LocalizePrefixText = true;
            this.LocalizeSummaries = true;
        }

        public SRFlagsEnumSummaryAttribute(Type enumerationType, object[] choices, string[] summaries)
            : base(enumerationType, choices, summaries)
        {
            // Summaries are localized only when they were passed in and LocalizeSummaries is still
            // true at the first read.
            this.summariesArrayWasSpecified = summaries != null;
            this.LocalizeFormat = true;
            this.LocalizePrefixText = true;
            this.LocalizeSummaries = true;
        }

        public override string[] Summaries
        {
            get
            {
                CheckReplacement();
                return base.Summaries;
            }
            protected set
            {
                base.Summaries = value;
            }
        }

        public override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            set
            {
                base.Format = value;
            }
        }

        public override string PrefixText
        {
            get
            {
                CheckReplacement();
                return base.PrefixText;
            }
            set
            {
                base.PrefixText = value;
            }
        }

        public bool LocalizeFormat
        {
            get;
            set;
        }

        public bool LocalizePrefixText
        {
            get;
            set;
        }

        public bool LocalizeSummaries
        {
            get;
            set;
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                // Format and PrefixText are looked up only when they are set and their flag is on,
                // so empty values stay empty instead of becoming lookup results.
                if (!string.IsNullOrEmpty(base.Format) && this.LocalizeFormat)
                {
                    base.Format = SummaryResources.GetString(base.Format);
                }
                if (!string.IsNullOrEmpty(base.PrefixText) && this.LocalizePrefixText)
                {
                    base.PrefixText = SummaryResources.GetString(base.PrefixText);
                }
                if (this.summariesArrayWasSpecified && this.LocalizeSummaries)
                {
                    for (int i = 0; i < base.Summaries.Length; i++)
                    {
                        base.Summaries[i] = SummaryResources.GetString(base.Summaries[i]);
                    }
                }
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Format is looked up once, on the first read, with no guard; an unset key becomes "".
    /// </summary>
    internal class SRProfileSummaryAttribute : ProfileSummaryAttribute
    {
        private bool replaced;

        public SRProfileSummaryAttribute(string formatID)
            : base(formatID)
        { }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                base.Format = SummaryResources.GetString(base.Format);
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Both constructors pass their arguments to the base unchanged; the first makes "prefix
    /// starting entry with the" true by default.
    /// </summary>
    internal class SREntryInformationSummaryAttribute : EntryInformationSummaryAttribute
    {
        private bool replaced;

        public SREntryInformationSummaryAttribute(string formatID, bool prefixStartingEntryWithThe = true)
            : base(formatID, prefixStartingEntryWithThe)
        { }

        public SREntryInformationSummaryAttribute(string formatID, bool prefixStartingEntryWithThe, bool useBlankForNoBinding)
            : base(formatID, prefixStartingEntryWithThe, useBlankForNoBinding)
        { }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to lookup the [Format] [using CommonWorkflowSR.GetString]. 
        /// </summary>
        /// <value>
        /// 	<c>true</c> to look up the value in the common workflow resources; otherwise, <value>false</value>.
        /// </value>
        /// <remarks>For additional comments, see <see cref="SRFormatSummaryAttribute.UseCommonWorkflowResources"/></remarks>
        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                // Format is looked up on the first read, in the common workflow resources if
                // UseCommonWorkflowResources is set.
                base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Format and, if LocalizeConstructorArguments is set, the string constructor arguments are
    /// resource keys, looked up once on the first read of either property.
    /// </summary>
    internal class SRModifyExistingAttributeSummaryAttribute : ModifyExistingAttributeSummaryAttribute
    {
        private bool replaced;

        public SRModifyExistingAttributeSummaryAttribute(string format, Type attributeType, params object[] constructorArguments)
            : base(format, attributeType, constructorArguments)
        { }

        /// <summary>
        /// Gets or sets whether to lookup each constructor argument which is a string. 
        /// </summary>
        /// <value>
        /// 	<c>true</c> to localize the string constructor arguments; otherwise, <value>false</value>.
        /// </value>
        /// <remarks>For additional comments, see <see cref="SRFormatSummaryAttribute.UseCommonWorkflowResources"/></remarks>
        public bool LocalizeConstructorArguments
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether to lookup the [Format] and the constructor arguments [using CommonWorkflowSR.GetString]. 
        /// </summary>
        /// <value>
        /// 	<c>true</c> to look up the values in the common workflow resources; otherwise, <value>false</value>.
        /// </value>
        /// <remarks>For additional comments, see <see cref="SRFormatSummaryAttribute.UseCommonWorkflowResources"/></remarks>
        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        public override object[] ConstructorArguments
        {
            get
            {
                CheckReplacement();
                return base.ConstructorArguments;
            }
            protected set
            {
                base.ConstructorArguments = value;
            }
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                if (!string.IsNullOrEmpty(base.Format))
                {
                    base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                    // A common-resource label with no placeholder gets ": {0}" appended, as in
                    // SRFormatSummaryAttribute.
                    if (this.UseCommonWorkflowResources && !base.Format.Contains("{0}"))
                        base.Format += ": {0}";
                }

                if (this.LocalizeConstructorArguments)
                {
                    // Only string arguments are replaced, in place in the base array; others are
                    // kept. Example: arguments ("KeyA", 5) become (the text looked up for "KeyA",
                    // 5).
                    for (int i = 0; i < ((object[])base.ConstructorArguments).Length; i++)
                    {
                        object argument = ((object[])base.ConstructorArguments)[i];
                        if (argument is string)
                        {
                            ((object[])base.ConstructorArguments)[i] = SummaryResources.GetString((string)argument, this.UseCommonWorkflowResources);
                        }
                    }
                }

                replaced = true;
            }
        }
    }

    /// <summary>
    /// Both texts are resource keys and are looked up together on the first read of either one.
    /// </summary>
    internal class SRDurationSummaryAttribute : DurationSummaryAttribute
    {
        private bool replaced;

        public SRDurationSummaryAttribute(string specificDateTimeTextID, string durationTextID)
            : base(specificDateTimeTextID, durationTextID)
        { }

        public sealed override string SpecificDateTimeText
        {
            get
            {
                CheckReplacement();
                return base.SpecificDateTimeText;
            }
            protected set
            {
                base.SpecificDateTimeText = value;
            }
        }

        public sealed override string DurationText
        {
            get
            {
                CheckReplacement();
                return base.DurationText;
            }
            protected set
            {
                base.DurationText = value;
            }
        }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                base.SpecificDateTimeText = SummaryResources.GetString(base.SpecificDateTimeText);
                base.DurationText = SummaryResources.GetString(base.DurationText);
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Localizes the Format and NullConditionSummary of ConditionSummaryAttribute. An unset key
    /// becomes "", which the base class treats as "return the bare summary" for Format and as
    /// "return an empty string" for NullConditionSummary.
    /// </summary>
    internal class SRConditionSummaryAttribute : ConditionSummaryAttribute
    {
        private bool replaced;

        /// <summary>
        /// Gets or sets whether to lookup the [Format] and the [NullConditionSummary] [using CommonWorkflowSR.GetString].
        /// </summary>
        /// <value>
        /// 	<c>true</c> to look up the values in the common workflow resources; otherwise, <value>false</value>.
        /// </value>
        /// <remarks>For additional comments, see <see cref="SRFormatSummaryAttribute.UseCommonWorkflowResources"/></remarks>
        public bool UseCommonWorkflowResources
        {
            get;
            set;
        }

        public sealed override string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            set
            {
                base.Format = value;
            }
        }

        public override string NullConditionSummary
        {
            get
            {
                CheckReplacement();
                return base.NullConditionSummary;
            }
            set
            {
                base.NullConditionSummary = value;
            }
        }

        /// <summary>
        /// Has no parameters; the keys and UseCommonWorkflowResources are given as named properties
        /// on the attribute.
        /// </summary>
        public SRConditionSummaryAttribute()
        { }

        private void CheckReplacement()
        {
            if (!replaced)
            {
                base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                base.NullConditionSummary = SummaryResources.GetString(base.NullConditionSummary, this.UseCommonWorkflowResources);
                replaced = true;
            }
        }
    }
}
