using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Workflow.BusinessProcess.Filters;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A node of a condition tree as the designer shows it: a condition or a group of them.</summary>
    public interface IConditionNode
    {
    }

    /// <summary>What the designer does with an activity's condition.</summary>
    public static class ActivityConditionUtil
    {
        /// <summary>The condition as text: each filter on a line, joined by "and" or "or", nested composites in parentheses.</summary>
        public static string GetSummary(IActivityProxyEx activity, CompositeConditionEx condition, IServiceProvider provider)
        {
            return GetSummary(condition);
        }

        private static string GetSummary(CompositeEntryCondition composite)
        {
            List<string> parts = new List<string>();
            foreach (EntryConditionBase condition in composite.EntryConditions)
            {
                CompositeEntryCondition nested = condition as CompositeEntryCondition;
                parts.Add(nested != null ? "(" + GetSummary(nested) + ")"
                    : string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", SummaryGenerationAttribute.FormatValue(condition.ConditionType), SummaryGenerationAttribute.FormatValue(condition.Operator), condition.Value));
            }
            string summary = string.Join(composite.Conjunction ? Environment.NewLine + "and " : Environment.NewLine + "or ", parts.ToArray());
            return composite.Negated ? "not " + summary : summary;
        }
    }
}
