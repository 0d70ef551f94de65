using Obnevio.Workflow.BusinessProcess.Filters;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A condition of the designer's condition editor, held in an activity's <see cref="CompositeConditionEx"/>:
    /// one of the business-process entry filters, of the kind its ConditionType names.
    /// </summary>
    public abstract class ConditionEx : EntryConditionBase, IConditionNode
    {
        /// <summary>Evaluates as the runtime does: the filter of its kind, read back from the condition's saved form.</summary>
        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            CompositeConditionEx composite = new CompositeConditionEx();
            composite.EntryConditions.Add(this);
            return ((CompositeConditionEx)composite.Clone()).EvaluteAgainst(value, ignoreCase);
        }
    }
}
