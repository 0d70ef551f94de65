using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel.Conditions
{
    /// <summary>An activity that makes the conditions its condition editor offers.</summary>
    public interface IConditionExFactory
    {
        /// <summary>The condition kinds (ConditionEx types) offered, in the order shown.</summary>
        IEnumerable<Type> ConditionTypes { get; }

        ConditionEx CreateBlankCondition();

        CompositeConditionEx CreateCompositeCondition();

        ConditionEx CreateCondition(Type conditionType, ConditionEx blankCondition);

        CompositeConditionEx CreateRootCondition();
    }

    /// <summary>A condition factory that also says how the editor shows each kind.</summary>
    public interface IExtendedConditionExFactory : IConditionExFactory
    {
        bool SupportsChangeOperator(Type conditionType);

        bool ShowConditionTarget(Type conditionType);
    }

    /// <summary>A condition on an entry that an activity binding names.</summary>
    public interface IEntryCondition
    {
        ActivityBindingProxy EntryInformation { get; set; }
    }
}
