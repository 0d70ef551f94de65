/*
 * An entry condition that tests the name of the folder holding an entry. Its operator defaults to
 * Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryParentCondition : EntryStringCondition
    {
        public EntryParentCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Parent; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // The path part of EntryFullPath is taken first, and GetName then returns its last
            // segment, which is the parent's name.
            string path = StartingInstructionsDocument.GetPath(value.EntryFullPath);
            string name = StartingInstructionsDocument.GetName(path);
            // Case is always ignored here, whatever ignoreCase the caller passes.
            return EvaluteAgainstString(name, true);
        }
    }
}
