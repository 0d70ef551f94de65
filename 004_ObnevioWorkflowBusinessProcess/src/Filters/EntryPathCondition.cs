/*
 * An entry condition that tests the folder path of an entry, taken from EntryFullPath, against the
 * condition's value. On load it normalizes the value by trimming trailing backslashes.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryPathCondition : EntryStringCondition
    {
        public EntryPathCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Path; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            string path = StartingInstructionsDocument.GetPath(value.EntryFullPath);
            return EvaluteAgainstString(path, ignoreCase);
        }

        internal override void LoadXml(XmlElement currentElement, IServiceProvider provider)
        {
            base.LoadXml(currentElement, provider);
            // The trailing separator is removed only for operators other than StartsWith and
            // DoesNotStartWith. An equality test on "A\B\" therefore compares as "A\B", while
            // prefix tests keep the backslash, so "A\B\" does not match "A\BC".
            if ((Operator != EntryConditionOperator.StartsWith) && (Operator != EntryConditionOperator.DoesNotStartWith))
            {
                string str = Convert.ToString(Value);
                if (!string.IsNullOrEmpty(str))
                {
                    // TrimEnd strips every trailing backslash; for example, "A\B\\" becomes "A\B".
                    Value = str.TrimEnd(new char[] { '\\' });
                }
            }
        }
    }
}
