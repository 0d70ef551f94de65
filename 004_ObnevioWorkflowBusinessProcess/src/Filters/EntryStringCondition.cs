/*
 * Compares one entry string against this condition's Value under its EntryConditionOperator, for
 * subclasses such as UserCondition that choose which entry string to test. It also writes and
 * reads Operator and Value as attributes of a named XML element, so a restored condition always
 * has a string Value.
 */
using System;
using System.Linq;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class EntryStringCondition : EntryConditionBase
    {
        public EntryStringCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        /// <summary>
        /// Returns whether the entry string value matches this.Value under Operator; ignoreCase
        /// switches the culture-aware comparisons to their case-insensitive form.
        /// </summary>
        protected bool EvaluteAgainstString(string value, bool ignoreCase)
        {
            // Normalizes this.Value in place, so after the first call Value is always a string: a
            // null Value becomes empty, and a non-string such as 42 becomes "42".
            if (this.Value == null)
            {
                this.Value = string.Empty;
            }

            if (!(this.Value is string))
            {
                this.Value = Convert.ToString(this.Value);
            }

            // A null entry string is treated as empty, so Equals against an empty Value holds and
            // StartsWith fails for any non-empty Value.
            if (value == null)
            {
                value = string.Empty;
            }

            string valueToQuery = (string)this.Value;

            StringComparison compareString = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;

            switch (this.Operator)
            {
                case EntryConditionOperator.Equals:
                    return string.Equals(valueToQuery, value, compareString);

                case EntryConditionOperator.DoesNotEqual:
                    return !string.Equals(valueToQuery, value, compareString);

                // The entry string is the subject and Value is the prefix, so entry "Admin" with
                // Value "adm" and ignoreCase true gives true.
                case EntryConditionOperator.StartsWith:
                    return value.StartsWith(valueToQuery, compareString);

                case EntryConditionOperator.DoesNotStartWith:
                    return !value.StartsWith(valueToQuery, compareString);

                case EntryConditionOperator.EndsWith:
                    return value.EndsWith(valueToQuery, compareString);

                case EntryConditionOperator.DoesNotEndsWith:
                    return !value.EndsWith(valueToQuery, compareString);

                // The emptiness operators test only the entry string and ignore Value.
                case EntryConditionOperator.IsEmpty:
                    return string.IsNullOrEmpty(value);

                case EntryConditionOperator.IsNotEmpty:
                    return !string.IsNullOrEmpty(value);

                //For contains and does no contain, we would do caseless compre if caseless comparason is requested.
                case EntryConditionOperator.Contains:
                    // Case-insensitive Contains lowercases both sides with invariant rules, unlike
                    // the current-culture comparisons used by the other operators.
                    if (ignoreCase)
                    {
                        //if do this to convert to same case.
                        return value.ToLowerInvariant().Contains(valueToQuery.ToLowerInvariant());
                    }
                    else
                    {
                        return value.Contains(valueToQuery);
                    }

                case EntryConditionOperator.DoesNotContains:
                    if (ignoreCase)
                    {
                        //if do this to convert to same case.
                        return !value.ToLowerInvariant().Contains(valueToQuery.ToLowerInvariant());
                    }
                    else
                    {
                        return !value.Contains(valueToQuery);
                    }

                // Any other operator, including Unknown, never matches.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes a child element called name with the operator's enum name and Value's text as
        /// attributes.
        /// </summary>
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider, string name)
        {
            XmlElement myElement = parentElement.AppendElement(name);
            myElement.SetAttribute("Operator", this.Operator.ToString());
            myElement.SetAttribute("Value", this.Value.ToString());
        }

        /// <summary>
        /// A null element leaves the condition unchanged; otherwise Operator is read with Unknown
        /// passed as the default, and Value becomes the attribute text, which is empty when the
        /// attribute is absent.
        /// </summary>
        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            if (myElement != null)
            {
                this.Operator = myElement.GetAttributeAsEnum("Operator", EntryConditionOperator.Unknown);
                this.Value = myElement.GetAttribute("Value");
            }
        }
    }
}
