/*
 * An entry condition that tests an entry's Mimetype field with the inherited string comparison.
 * Its operator defaults to Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryMimetypeCondition : EntryStringCondition
    {
        public EntryMimetypeCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Mimetype; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // EvaluteAgainstString in the base class does the matching; this override only picks
            // which entry value is compared.
            return EvaluteAgainstString(value.Mimetype, ignoreCase);
        }
    }
}
