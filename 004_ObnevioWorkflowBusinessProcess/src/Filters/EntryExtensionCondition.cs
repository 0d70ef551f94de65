/*
 * An entry condition that tests an entry's Extension field with the inherited string comparison.
 * Its operator defaults to Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryExtensionCondition : EntryStringCondition
    {
        public EntryExtensionCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Extension; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // EvaluteAgainstString in the base class does the matching; this override only picks
            // which entry value is compared.
            return EvaluteAgainstString(value.Extension, ignoreCase);
        }
    }
}
