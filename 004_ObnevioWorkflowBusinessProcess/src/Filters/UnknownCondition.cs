/*
 * A placeholder entry condition of type Unknown; it fails every entry whatever its operator or
 * value.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class UnknownCondition : EntryConditionBase
    {
        public UnknownCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Unknown; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            return false;
        }
    }
}
