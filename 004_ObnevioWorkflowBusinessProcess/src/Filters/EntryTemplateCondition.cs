/*
 * An entry condition that tests an entry's EntryTemplateName with the inherited string comparison.
 * Its operator defaults to Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryTemplateCondition : EntryStringCondition
    {
        public EntryTemplateCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Template; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // EvaluteAgainstString in the base class does the matching; this override only picks
            // which entry value is compared.
            return EvaluteAgainstString(value.EntryTemplateName, ignoreCase);
        }
    }
}
