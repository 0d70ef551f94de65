using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Conditions.Proxies;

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
                // A field's name follows the type, a tag's stands for the (empty) value; the editor holds proxies, a saved condition filters.
                string field = (condition as EntryFieldConditionProxy)?.FieldName ?? (condition as MetadataFieldCondition)?.FieldName;
                string tag = (condition as EntryTagConditionProxy)?.TagName ?? (condition as MetadataTagCondition)?.TagName;
                parts.Add(nested != null ? "(" + GetSummary(nested) + ")"
                    : string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", (SummaryGenerationAttribute.FormatValue(condition.ConditionType) + " " + field).TrimEnd(), SummaryGenerationAttribute.FormatValue(condition.Operator), tag ?? condition.Value));
            }
            string summary = string.Join(composite.Conjunction ? Environment.NewLine + "and " : Environment.NewLine + "or ", parts.ToArray());
            return composite.Negated ? "not " + summary : summary;
        }

        /// <summary>The editor's conditions of the tree, those of its groups included, in order.</summary>
        public static IEnumerable<IConditionNode> GetConditionsAsFlattenedList(CompositeEntryCondition condition)
        {
            return Leaves(condition).OfType<IConditionNode>();
        }

        internal static IEnumerable<EntryConditionBase> Leaves(CompositeEntryCondition composite)
        {
            if (composite == null)
                yield break;
            foreach (EntryConditionBase condition in composite.EntryConditions)
            {
                CompositeEntryCondition nested = condition as CompositeEntryCondition;
                if (nested == null)
                    yield return condition;
                else
                    foreach (EntryConditionBase leaf in Leaves(nested))
                        yield return leaf;
            }
        }

        /// <summary>Ties the entry conditions of the activity's condition to the activities their bindings name.</summary>
        public static void InitializeCondition(IActivityProxyEx proxy, IWorkflow workflow)
        {
            IConditionalActivityProxy conditional = proxy as IConditionalActivityProxy;
            if (conditional == null)
                return;
            foreach (IEntryCondition condition in GetConditionsAsFlattenedList(conditional.Condition).OfType<IEntryCondition>())
            {
                if (condition.EntryInformation != null)
                    condition.EntryInformation.GetBoundActivity(proxy);
            }
        }

        /// <summary>
        /// The errors of the conditions themselves: none, as an entry filter holds no setting that is wrong on its
        /// own (an empty value compares as empty text); callers add the errors of the bindings.
        /// </summary>
        public static IEnumerable<string> ValidateCondition(CompositeConditionEx condition)
        {
            return new string[0];
        }

        /// <summary>The connection profile that the condition's entries are read with.</summary>
        public static void SetConditionProfile(CompositeConditionEx condition, Guid profileId)
        {
            if (condition != null)
                condition.ProfileId = profileId;
        }

        /// <summary>Points the entry conditions bound to the renamed activity at its new name; true when one was.</summary>
        public static bool UpdateActivityNames(CompositeConditionEx condition, IActivityProxyEx proxy, string oldName, IActivityProxyEx activity)
        {
            bool changed = false;
            foreach (IEntryCondition entry in GetConditionsAsFlattenedList(condition).OfType<IEntryCondition>())
            {
                if (entry.EntryInformation != null && entry.EntryInformation.BoundActivity == oldName)
                {
                    entry.EntryInformation.BoundActivityProxy = activity;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>Renames the token in the conditions' values; true when one held it.</summary>
        public static bool UpdateTokenNames(IActivityProxyEx proxy, CompositeConditionEx condition, string oldName, string newName, TokenRenamedPart part, object data)
        {
            bool changed = false;
            foreach (EntryConditionBase leaf in Leaves(condition))
            {
                string value;
                if (leaf.Value is string && ActivityTokenUtil.UpdateNameOfTokens((string)leaf.Value, oldName, newName, part, data, out value))
                {
                    leaf.Value = value;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>The entry conditions on the old entry binding take the new one.</summary>
        public static void UpdateTarget(CompositeConditionEx condition, ActivityBindingProxy oldBinding, ActivityBindingProxy newBinding)
        {
            foreach (IEntryCondition entry in GetConditionsAsFlattenedList(condition).OfType<IEntryCondition>())
            {
                if (ActivityBindingProxy.Equals(entry.EntryInformation, oldBinding))
                    entry.EntryInformation = newBinding;
            }
        }

        /// <summary>Every entry condition takes the binding.</summary>
        public static void UpdateAllEntryConditionTargets(CompositeConditionEx condition, ActivityBindingProxy binding)
        {
            foreach (IEntryCondition entry in GetConditionsAsFlattenedList(condition).OfType<IEntryCondition>())
                entry.EntryInformation = binding;
        }
    }
}
