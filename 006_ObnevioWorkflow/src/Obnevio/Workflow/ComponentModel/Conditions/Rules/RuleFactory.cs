using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Conditions.Proxies;

namespace Obnevio.Workflow.ComponentModel.Conditions.Rules
{
    /// <summary>
    /// Makes the conditions a condition starting rule's editor offers: the entry conditions of a
    /// started workflow (those of routing, with the entry's id, type, server, repository and token
    /// checks). The publishing wizard tells it which event the rule reacts to; on a change event the
    /// entry conditions may compare with the value before the change.
    /// </summary>
    public class RuleFactory : IExtendedConditionExFactory
    {
        public bool IsChangeEvent { get; set; }

        public bool IsDeletionEvent { get; set; }

        public bool IsCreationEvent { get; set; }

        public bool IsSignatureEvent { get; set; }

        public IEnumerable<Type> ConditionTypes
        {
            get { return EntryConditionFactory.CommonConditionTypes(false); }
        }

        public ConditionEx CreateBlankCondition()
        {
            return this.CreateCondition(typeof(EntryNameConditionProxy), null);
        }

        public CompositeConditionEx CreateCompositeCondition()
        {
            return EntryConditionFactory.CreateCompositeCondition(null);
        }

        public ConditionEx CreateCondition(Type conditionType, ConditionEx blankCondition)
        {
            ConditionEx condition = EntryConditionFactory.CreateCondition(conditionType, blankCondition, null, false, null);
            if (condition is EntryConditionProxy entryCondition && this.SupportsChangeOperator(conditionType))
            {
                entryCondition.AllowChangeOperator = true;
            }
            return condition;
        }

        public CompositeConditionEx CreateRootCondition()
        {
            return EntryConditionFactory.CreateRootCondition(null);
        }

        public bool SupportsChangeOperator(Type conditionType)
        {
            return this.IsChangeEvent && typeof(EntryConditionProxy).IsAssignableFrom(conditionType);
        }

        public bool ShowConditionTarget(Type conditionType)
        {
            return !typeof(EntryConditionProxy).IsAssignableFrom(conditionType);
        }
    }
}
