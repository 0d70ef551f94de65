using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>What a summary is made for: the activity, the property and its value, and options.</summary>
    public class ActivitySummaryContext
    {
        public ActivitySummaryContext(IActivityProxyEx activity, string propertyName)
            : this(activity, propertyName, activity == null || propertyName == null ? null : activity.GetProperty(propertyName), null)
        {
        }

        public ActivitySummaryContext(IActivityProxyEx activity, string propertyName, object value)
            : this(activity, propertyName, value, null)
        {
        }

        public ActivitySummaryContext(IActivityProxyEx activity, string propertyName, object value, object options)
        {
            this.Activity = activity;
            this.PropertyName = propertyName;
            this.Value = value;
            this.Options = options;
        }

        public IActivityProxyEx Activity { get; private set; }

        /// <summary>Same as Activity.</summary>
        public IActivityProxyEx Proxy
        {
            get { return this.Activity; }
        }

        public string PropertyName { get; private set; }

        public object Value { get; private set; }

        public object Options { get; private set; }
    }

    /// <summary>
    /// The summary text of an activity, shown under it on the canvas, and its description. The
    /// summary is made from the summary attributes of the activity's class and properties and is
    /// made again by RefreshSummary.
    /// </summary>
    public class ActivityDescription
    {
        private readonly IActivityProxyEx activity;
        private string text;
        private string summary;

        public ActivityDescription(IActivityProxyEx activity)
        {
            this.activity = activity;
        }

        public event EventHandler SummaryChanged;

        public event EventHandler TextChanged;

        /// <summary>The description that the user wrote.</summary>
        public string Description
        {
            get { return this.text ?? string.Empty; }
            set
            {
                if (string.Equals(this.text, value, StringComparison.Ordinal))
                    return;
                this.text = value;
                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Summary
        {
            get { return this.summary ?? (this.summary = this.activity.GetSummary(new ActivitySummaryContext(this.activity, null, null, null)) ?? string.Empty); }
        }

        /// <summary>Makes the summary again and tells the listeners when it changed.</summary>
        public void RefreshSummary()
        {
            string old = this.summary;
            this.summary = null;
            if (this.SummaryChanged != null && !string.Equals(old, this.Summary, StringComparison.Ordinal))
                this.SummaryChanged(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return this.Description;
        }

        /// <summary>
        /// The longest line of a description that is not wrapped at a width (characters). No file
        /// gives the number: 80 is a guess (the properties pane's validation message lines).
        /// </summary>
        public const int MaxSummaryLineLength = 80;

        /// <summary>The text with each line longer than MaxSummaryLineLength broken at its last space before that length (else at the length).</summary>
        public static string EnforceSummaryLineLength(string description)
        {
            StringBuilder result = new StringBuilder();
            foreach (string line in description.Split('\n'))
            {
                string rest = line.TrimEnd('\r');
                while (rest.Length > MaxSummaryLineLength)
                {
                    int cut = rest.LastIndexOf(' ', MaxSummaryLineLength);
                    if (cut <= 0)
                        cut = MaxSummaryLineLength;
                    result.AppendLine(rest.Substring(0, cut));
                    rest = rest.Substring(cut).TrimStart(' ');
                }
                result.AppendLine(rest);
            }
            return result.ToString(0, result.Length - Environment.NewLine.Length);
        }
    }

    public static class SummaryGenerationUtil
    {
        /// <summary>
        /// The summary of one property: its summary attribute's (an override's before the overridden
        /// property's), else that on its value's class (its own before its base class's), else its
        /// value as text (the display name of an enumeration value); empty for a null value.
        /// </summary>
        public static string GetSummary(IActivityProxyEx activity, string propertyName)
        {
            return GetSummary(activity, propertyName, ActivityProxyEx.GetPropertyInfo(activity.GetType(), propertyName), activity.GetProperty(propertyName));
        }

        /// <summary>The summary of a property of the activity or of a value of the activity's, holding the value, as above.</summary>
        public static string GetSummary(IActivityProxyEx activity, string propertyName, PropertyInfo property, object value)
        {
            SummaryGenerationAttribute attribute = property == null ? null : (SummaryGenerationAttribute)Attribute.GetCustomAttributes(property, typeof(SummaryGenerationAttribute), true).FirstOrDefault();
            attribute = attribute ?? (value == null ? null : (SummaryGenerationAttribute)value.GetType().GetCustomAttributes(typeof(SummaryGenerationAttribute), true).FirstOrDefault());
            if (attribute != null)
                return attribute.GetSummary(new ActivitySummaryContext(activity, propertyName, value, null)) ?? string.Empty;
            return SummaryGenerationAttribute.FormatValue(value);
        }
    }

    /// <summary>
    /// Makes the summary text of an activity (on its class) or of one of its properties (on the
    /// property).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SummaryGenerationAttribute : Attribute
    {
        protected SummaryGenerationAttribute()
        {
        }

        /// <summary>The summary is made by an instance of <paramref name="summaryType"/> (a summary attribute).</summary>
        public SummaryGenerationAttribute(Type summaryType)
        {
            SummaryType = summaryType;
        }

        public Type SummaryType { get; }

        public virtual string GetSummary(ActivitySummaryContext context)
        {
            return ((SummaryGenerationAttribute)Activator.CreateInstance(SummaryType)).GetSummary(context);
        }

        /// <summary>
        /// The summary of the activity: that of the summary attribute on its class, the first that the class itself
        /// declares where it carries several (Web Access's own before the list of its properties), else its base class's.
        /// </summary>
        public static string GetActivitySummary(IActivityProxyEx activity)
        {
            SummaryGenerationAttribute attribute = (SummaryGenerationAttribute)Attribute.GetCustomAttributes(activity.GetType(), typeof(SummaryGenerationAttribute), true).FirstOrDefault();
            return attribute == null ? string.Empty : attribute.GetSummary(new ActivitySummaryContext(activity, null, null, null)) ?? string.Empty;
        }

        /// <summary>A value as summary text: enumeration values by their display names, lists item by item.</summary>
        public static string FormatValue(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is Enum)
                return EnumDisplayName((Enum)value);
            if (value is bool)
                return (bool)value ? bool.TrueString : bool.FalseString;
            if (!(value is string) && value is IEnumerable)
            {
                List<string> items = new List<string>();
                foreach (object item in (IEnumerable)value)
                    items.Add(FormatValue(item));
                return string.Join(", ", items.ToArray());
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static string EnumDisplayName(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                DisplayNameAttribute display = (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
                if (display != null)
                    return display.DisplayName;
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (description != null)
                    return description.Description;
            }
            return value.ToString();
        }
    }

    /// <summary>
    /// The summary of an activity, or of a value (an option class), made of the summaries of the named properties, one per
    /// line: the value's own property where the value holds one of the name, else the activity's.
    /// </summary>
    public class CombinedPropertiesSummaryAttribute : SummaryGenerationAttribute
    {
        public CombinedPropertiesSummaryAttribute(params string[] propertyNames)
        {
            this.PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; private set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            List<string> lines = new List<string>();
            foreach (string property in this.PropertyNames)
            {
                PropertyInfo own = context.Value == null ? null : ActivityProxyEx.GetPropertyInfo(context.Value.GetType(), property);
                string summary = own != null ? SummaryGenerationUtil.GetSummary(context.Activity, property, own, own.GetValue(context.Value, null))
                    : SummaryGenerationUtil.GetSummary(context.Activity, property);
                if (!string.IsNullOrEmpty(summary))
                    lines.Add(summary);
            }
            return string.Join(Environment.NewLine, lines.ToArray());
        }
    }

    /// <summary>A summary that is always empty.</summary>
    public class BlankSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            return string.Empty;
        }
    }

    /// <summary>The summary of a true, false or missing value.</summary>
    public class BooleanSummaryAttribute : SummaryGenerationAttribute
    {
        public BooleanSummaryAttribute(string trueValue, string falseValue)
            : this(trueValue, falseValue, string.Empty)
        {
        }

        public BooleanSummaryAttribute(string trueValue, string falseValue, string nullValue)
        {
            this.TrueValue = trueValue;
            this.FalseValue = falseValue;
            this.NullValue = nullValue;
        }

        public virtual string TrueValue { get; protected set; }

        public virtual string FalseValue { get; protected set; }

        public virtual string NullValue { get; protected set; }

        /// <summary>Format-only: the summary is the format of the value.</summary>
        public BooleanSummaryAttribute(string format)
        {
            this.Format = format;
            this.FormatOnly = true;
        }

        /// <summary>The format of the chosen text (of the value itself when <see cref="FormatOnly"/>).</summary>
        public virtual string Format { get; set; }

        public bool FormatOnly { get; private set; }

        /// <summary>Format-only: a true or false value is shown as Yes or No.</summary>
        public bool ReplaceWithYesOrNo { get; set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            if (this.FormatOnly)
                return string.Format(CultureInfo.CurrentCulture, this.Format ?? "{0}", this.ReplaceWithYesOrNo && context.Value is bool yes
                    ? (yes ? CommonWorkflowStrings.Yes : CommonWorkflowStrings.No) : FormatValue(context.Value));
            string text = !(context.Value is bool) ? this.NullValue : (bool)context.Value ? this.TrueValue : this.FalseValue;
            return string.IsNullOrEmpty(text) || this.Format == null ? text : string.Format(CultureInfo.CurrentCulture, this.Format, text);
        }
    }

    /// <summary>
    /// The summary made by a format whose arguments are the values of the named properties (or,
    /// with none named, the value itself); EmptyValueReplacement stands in for empty values. A value
    /// whose own named properties are all empty (an option with nothing chosen) has no summary.
    /// </summary>
    public class FormatSummaryAttribute : SummaryGenerationAttribute
    {
        public FormatSummaryAttribute(string format, params string[] propertyNames)
        {
            this.Format = format;
            this.PropertyNames = propertyNames ?? new string[0];
        }

        public virtual string Format { get; protected set; }

        public virtual string EmptyValueReplacement { get; set; }

        public string[] PropertyNames { get; private set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            List<object> args = new List<object>();
            bool own = this.PropertyNames.Length > 0;
            if (this.PropertyNames.Length == 0)
            {
                args.Add(FormatValue(context.Value));
            }
            else
            {
                foreach (string property in this.PropertyNames)
                {
                    // A list item's summary (ListSummaryAttribute.ValueSummaryAttributeType) names the item's own properties.
                    PropertyInfo itemProperty = context.Value == null ? null : context.Value.GetType().GetProperty(property);
                    own &= itemProperty != null;
                    args.Add(itemProperty != null ? FormatValue(itemProperty.GetValue(context.Value, null)) : context.Activity == null ? string.Empty : SummaryGenerationUtil.GetSummary(context.Activity, property));
                }
            }
            for (int i = 0; i < args.Count; i++)
                if (string.IsNullOrEmpty((string)args[i]) && this.EmptyValueReplacement != null)
                    args[i] = this.EmptyValueReplacement;
            if (own && args.TrueForAll(arg => string.IsNullOrEmpty((string)arg)))
                return string.Empty;
            return string.Format(CultureInfo.CurrentCulture, this.Format ?? "{0}", args.ToArray());
        }
    }

    /// <summary>
    /// The summary of a list, one item a line (bulleted when asked), each item by the summary
    /// attribute on its class unless ValueSummaryAttributeType names one; an empty list has none;
    /// a missing list is summarised by NullValueSummaryAttributeType made with NullValueSummaryAttributeArgs.
    /// </summary>
    public class ListSummaryAttribute : SummaryGenerationAttribute
    {
        public ListSummaryAttribute()
        {
        }

        public ListSummaryAttribute(string format)
        {
            this.Format = format;
        }

        public ListSummaryAttribute(string format, string itemFormat)
        {
            this.Format = format;
            this.ItemFormat = itemFormat;
        }

        public virtual string Format { get; protected set; }

        public virtual string ItemFormat { get; protected set; }

        public bool UseBullets { get; set; }

        public bool UseExtraLine { get; set; }

        public Type NullValueSummaryAttributeType { get; set; }

        public object[] NullValueSummaryAttributeArgs { get; set; }

        /// <summary>Each item is summarised by an attribute of this type made with ValueSummaryAttributeArgs, over the item.</summary>
        public Type ValueSummaryAttributeType { get; set; }

        public object[] ValueSummaryAttributeArgs { get; set; }

        /// <summary>Whether the item is left out of the summary.</summary>
        protected virtual bool Filter(ActivitySummaryContext context, object value)
        {
            return false;
        }

        public override string GetSummary(ActivitySummaryContext context)
        {
            IEnumerable list = context.Value as IEnumerable;
            // A missing list, and a null item of a list (a target that stands for the starting entry), by NullValueSummaryAttributeType.
            SummaryGenerationAttribute nullSummary = this.NullValueSummaryAttributeType == null ? null : (SummaryGenerationAttribute)Activator.CreateInstance(this.NullValueSummaryAttributeType, this.NullValueSummaryAttributeArgs ?? new object[0]);
            if (list == null || context.Value is string)
                return nullSummary == null ? FormatValue(context.Value) : nullSummary.GetSummary(context);
            StringBuilder summary = new StringBuilder();
            SummaryGenerationAttribute valueSummary = this.ValueSummaryAttributeType == null ? null : (SummaryGenerationAttribute)Activator.CreateInstance(this.ValueSummaryAttributeType, this.ValueSummaryAttributeArgs ?? new object[0]);
            foreach (object item in list)
            {
                if (this.Filter(context, item))
                    continue;
                SummaryGenerationAttribute itemSummary = item == null && nullSummary != null ? nullSummary : valueSummary ?? (item == null || item is IActivityProxyEx ? null : (SummaryGenerationAttribute)Attribute.GetCustomAttribute(item.GetType(), typeof(SummaryGenerationAttribute), true));
                string text = item is ActivityBindingProxy ? ((ActivityBindingProxy)item).GetSummary() : itemSummary != null ? itemSummary.GetSummary(new ActivitySummaryContext(context.Activity, context.PropertyName, item, context.Options)) : FormatValue(item);
                if (!string.IsNullOrEmpty(this.ItemFormat))
                    text = string.Format(CultureInfo.CurrentCulture, this.ItemFormat, text);
                if (summary.Length > 0)
                    summary.Append(Environment.NewLine);
                if (this.UseBullets)
                    summary.Append("\u2022 ");
                summary.Append(text);
            }
            if (summary.Length == 0)
                return string.Empty;
            string result = this.Format == null ? summary.ToString() : string.Format(CultureInfo.CurrentCulture, this.Format, summary);
            return this.UseExtraLine && result.Length > 0 ? Environment.NewLine + result : result;
        }
    }

    /// <summary>The summary of an enumeration value, or nothing when the value is not one of the choices summarized.</summary>
    public class EnumSummaryAttribute : SummaryGenerationAttribute
    {
        public EnumSummaryAttribute(Type enumType)
            : this(enumType, null)
        {
        }

        /// <summary>Only the choices are summarized; any other value (a default, say) gives no summary.</summary>
        public EnumSummaryAttribute(Type enumType, object[] choices)
            : this(enumType, choices, null)
        {
        }

        /// <summary>Each choice summarized by the text at its index.</summary>
        public EnumSummaryAttribute(Type enumType, object[] choices, string[] summaries)
        {
            this.EnumType = enumType;
            this.Choices = choices;
            this.Summaries = summaries;
        }

        public Type EnumType { get; private set; }

        public object[] Choices { get; private set; }

        public virtual string[] Summaries { get; protected set; }

        public virtual string Format { get; set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            Enum value = context.Value as Enum;
            int index = this.Choices == null ? -1 : Array.IndexOf(this.Choices, context.Value);
            if (value == null || (this.Choices != null && index < 0))
                return string.Empty;
            string text = this.Summaries != null && index >= 0 && index < this.Summaries.Length ? this.Summaries[index] : EnumDisplayName(value);
            return this.Format == null ? text : string.Format(CultureInfo.CurrentCulture, this.Format, text);
        }
    }

    /// <summary>The summary of a flags value: the display names of the flags set, after a prefix.</summary>
    public class FlagsEnumSummaryAttribute : SummaryGenerationAttribute
    {
        public FlagsEnumSummaryAttribute(Type enumType)
            : this(enumType, null, null)
        {
        }

        public FlagsEnumSummaryAttribute(Type enumType, object[] choices)
            : this(enumType, choices, null)
        {
        }

        /// <summary>Only the choices are summarized, each by the text at its index when summaries are given.</summary>
        public FlagsEnumSummaryAttribute(Type enumType, object[] choices, string[] summaries)
        {
            this.EnumType = enumType;
            this.Choices = choices;
            this.Summaries = summaries;
        }

        public Type EnumType { get; private set; }

        public object[] Choices { get; private set; }

        public virtual string[] Summaries { get; protected set; }

        public virtual string Format { get; set; }

        public virtual string PrefixText { get; set; }

        public bool UseLineBreaksToSeparateValues { get; set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            if (!(context.Value is Enum))
                return string.Empty;
            long value = Convert.ToInt64(context.Value, CultureInfo.InvariantCulture);
            List<string> names = new List<string>();
            foreach (object flag in (IEnumerable)this.Choices ?? Enum.GetValues(this.EnumType))
            {
                long bits = Convert.ToInt64(flag, CultureInfo.InvariantCulture);
                int index = this.Choices == null ? -1 : Array.IndexOf(this.Choices, flag);
                if (bits != 0 && (value & bits) == bits && (this.Choices != null || (bits & (bits - 1)) == 0))
                {
                    string name = this.Summaries != null && index >= 0 && index < this.Summaries.Length ? this.Summaries[index] : EnumDisplayName((Enum)flag);
                    names.Add(this.Format == null ? name : string.Format(CultureInfo.CurrentCulture, this.Format, name));
                }
            }
            if (names.Count == 0)
                return string.Empty;
            string separator = this.UseLineBreaksToSeparateValues ? Environment.NewLine : ", ";
            string list = string.Join(separator, names.ToArray());
            return string.IsNullOrEmpty(this.PrefixText) ? list : this.PrefixText + separator + list;
        }
    }

    /// <summary>The summary of a connection profile id: the format of the name the workflow knows the profile by.</summary>
    public class ProfileSummaryAttribute : SummaryGenerationAttribute
    {
        public ProfileSummaryAttribute(string format)
        {
            this.Format = format;
        }

        public virtual string Format { get; protected set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            if (!(context.Value is Guid) || (Guid)context.Value == Guid.Empty)
                return string.Empty;
            IAttachedPropertyContainer root = context.Activity == null ? null : context.Activity.RootActivity as IAttachedPropertyContainer;
            WorkflowConnectionProfileCollection profiles = root == null ? null : root.GetAttachedPropertyContainer(new WorkflowConnectionProfileCollection().Name) as WorkflowConnectionProfileCollection;
            WorkflowConnectionProfile profile = profiles == null ? null : profiles.GetProfile((Guid)context.Value);
            return string.Format(CultureInfo.CurrentCulture, this.Format ?? "{0}", profile != null ? profile.Name : context.Value.ToString());
        }
    }

    /// <summary>The summary of another summary attribute (made of the type and arguments), through a format.</summary>
    public class ModifyExistingAttributeSummaryAttribute : SummaryGenerationAttribute
    {
        public ModifyExistingAttributeSummaryAttribute(string format, Type attributeType, params object[] constructorArguments)
        {
            this.Format = format;
            this.AttributeType = attributeType;
            this.ConstructorArguments = constructorArguments ?? new object[0];
        }

        public virtual string Format { get; protected set; }

        public Type AttributeType { get; private set; }

        public virtual object[] ConstructorArguments { get; protected set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            SummaryGenerationAttribute existing = (SummaryGenerationAttribute)Activator.CreateInstance(this.AttributeType, this.ConstructorArguments);
            string summary = existing.GetSummary(context);
            return string.IsNullOrEmpty(summary) || this.Format == null ? summary : string.Format(CultureInfo.CurrentCulture, this.Format, summary);
        }
    }

    /// <summary>The summary that a method of the activity makes: string Method() or string Method(ActivitySummaryContext).</summary>
    public class InvokeTargetSummaryAttribute : SummaryGenerationAttribute
    {
        public InvokeTargetSummaryAttribute(string methodName)
            : this(methodName, false)
        {
        }

        public InvokeTargetSummaryAttribute(string methodName, bool passContext)
        {
            this.MethodName = methodName;
            this.PassContext = passContext;
        }

        public string MethodName { get; private set; }

        public bool PassContext { get; private set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Activity == null)
                return string.Empty;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method = this.PassContext
                ? context.Activity.GetType().GetMethod(this.MethodName, flags, null, new[] { typeof(ActivitySummaryContext) }, null)
                : null;
            if (method != null)
                return (string)method.Invoke(context.Activity, new object[] { context });
            method = context.Activity.GetType().GetMethod(this.MethodName, flags, null, Type.EmptyTypes, null);
            return method == null ? string.Empty : (string)method.Invoke(context.Activity, null);
        }
    }
}
