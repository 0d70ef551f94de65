/*
 * An entry condition that tests an entry's name with the inherited string comparison. Its operator
 * defaults to Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryNameCondition : EntryStringCondition
    {
        public EntryNameCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Name; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // The name is not a stored field; it is derived from EntryFullPath through
            // StartingInstructionsDocument.GetName.
            string name = StartingInstructionsDocument.GetName(value.EntryFullPath);
            return EvaluteAgainstString(name, ignoreCase);
        }
    }
}
