/*
 * A string condition on the entry's User value, using the operator set and XML handling of
 * EntryStringCondition.
 */
using BP = Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserCondition : EntryStringCondition
    {
        public UserCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.User; }
        }

        /// <summary>
        /// value must be non-null; a null User is compared as an empty string.
        /// </summary>
        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            return this.EvaluteAgainstString(value.User, ignoreCase);
        }
    }
}
