using System;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>
    /// The summary of an entry property: the value it is bound to, or the starting entry when it is
    /// bound to nothing (blank instead when UseBlankForNoBinding), put into Format when one is given.
    /// The binding is the activity's binding of the property, or the summarized value itself when
    /// GetValueFromContext is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class EntryInformationSummaryAttribute : SummaryGenerationAttribute
    {
        public EntryInformationSummaryAttribute()
            : this(true)
        {
        }

        public EntryInformationSummaryAttribute(bool prefixStartingEntryWithThe)
            : this(null, prefixStartingEntryWithThe)
        {
        }

        public EntryInformationSummaryAttribute(string format, bool prefixStartingEntryWithThe)
            : this(format, prefixStartingEntryWithThe, false)
        {
        }

        public EntryInformationSummaryAttribute(string format, bool prefixStartingEntryWithThe, bool useBlankForNoBinding)
        {
            this.Format = format;
            this.PrefixStartingEntryWithThe = prefixStartingEntryWithThe;
            this.UseBlankForNoBinding = useBlankForNoBinding;
        }

        public virtual string Format { get; protected set; }

        public bool PrefixStartingEntryWithThe { get; private set; }

        public bool UseBlankForNoBinding { get; private set; }

        public bool GetValueFromContext { get; set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            ActivityBindingProxy binding = this.GetValueFromContext
                ? context.Value as ActivityBindingProxy
                : context.Activity == null || context.PropertyName == null ? null : context.Activity.GetBinding(context.PropertyName);
            string text;
            if (binding != null && binding.BoundProperty != null)
                text = binding.GetSummary();
            else if (this.UseBlankForNoBinding)
                return string.Empty;
            else
                text = this.PrefixStartingEntryWithThe ? CommonWorkflowStrings.TheStartingEntry : CommonWorkflowStrings.StartingEntry;
            string format = this.Format;
            return string.IsNullOrEmpty(format) ? text : string.Format(format, text);
        }
    }

    /// <summary>The summary of the entry that a single-entry activity works on.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SingleEntrySummaryAttribute : EntryInformationSummaryAttribute
    {
    }
}
