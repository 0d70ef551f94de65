/*
 * A string-valued condition with a comparison operator, a case option and XML persistence.
 * EvaluteAgainst passes everything while disabled and otherwise compares the tested text with
 * Value. SaveXml writes Operator and Value only for an enabled condition, and ReadXml treats a
 * missing element as disabled.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class StringCondition : ConditionBase
    {
        public StringCondition()
        {
            Operator = StringConditionOperator.Equals;
        }

        public StringConditionOperator Operator { get; set; }

        public string Value { get; set; }

        public override bool EvaluteAgainst(string value, bool ignoreCase)
        {
            if (!Enabled)
            {
                return true;
            }

            // Null on either side is treated as empty text. Value itself is overwritten with the
            // empty string, so a later save writes an empty Value attribute.
            if (Value == null)
            {
                Value = string.Empty;
            }
            if (value == null)
            {
                value = string.Empty;
            }
            
            // This culture-sensitive comparison is used only by the equality, prefix and suffix
            // operators.
            StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            
            if (Enabled)
            {
                switch (Operator)
                {
                    case StringConditionOperator.Equals:
                        return value.Equals(Value, comparison);
                    
                    case StringConditionOperator.DoesNotEqual:
                        return !value.Equals(Value, comparison);

                    case StringConditionOperator.StartsWith:
                        return value.StartsWith(Value, comparison);

                    case StringConditionOperator.DoesNotStartWith:
                        return !value.StartsWith(Value, comparison);

                    case StringConditionOperator.EndsWith:
                        return value.EndsWith(Value, comparison);

                    case StringConditionOperator.DoesNotEndsWith:
                        return !value.EndsWith(Value, comparison);

                    // Contains is called without a StringComparison, so when case is ignored both
                    // sides are first lowered with invariant rules; for example, "Report.PDF" then
                    // contains "pdf".
                    case StringConditionOperator.Contains:
                        if (ignoreCase)
                        {
                            return value.ToLowerInvariant().Contains(Value.ToLowerInvariant());
                        }
                        return value.Contains(Value);

                    case StringConditionOperator.DoesNotContains:
                        if (ignoreCase)
                        {
                            return !value.ToLowerInvariant().Contains(Value.ToLowerInvariant());
                        }
                        return !value.Contains(Value);

                    // Unknown is the default that ReadXml uses when no Operator attribute is
                    // found, and it fails every value.
                    case StringConditionOperator.Unknown:
                        return false;
                }
            }
            // Any operator not handled above also fails.
            return false;
        }

        internal void SaveXml(XmlElement parentElement, IServiceProvider provider, string name)
        {
            // No Enabled attribute is written. On reload an element that exists defaults to
            // enabled and a missing one to disabled, so the state survives the round trip.
            if (Enabled)
            {
                XmlElement element = parentElement.AppendElement(name);
                element.SetAttribute("Operator", Operator.ToString());
                element.SetAttribute("Value", Value);
            }
        }

        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            if (myElement != null)
            {
                Operator = myElement.GetAttributeAsEnum<StringConditionOperator>("Operator", StringConditionOperator.Unknown);
                Enabled = myElement.GetAttributeAsBoolean("Enabled", true);
                // XmlElement.GetAttribute returns an empty string when the attribute is absent, so
                // Value is never null right after a load.
                Value = myElement.GetAttribute("Value");
            }
            else
            {
                Enabled = false;
            }
        }
    }
}
