using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;

namespace Obnevio.Workflow.Conditions
{
    /// <summary>Validates an activity's condition: the tokens in its values must be ones the activity can use.</summary>
    public class ConditionValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            IConditionalActivityProxy proxy = context.Proxy as IConditionalActivityProxy;
            if (proxy == null)
                return;
            foreach (EntryConditionBase condition in ActivityConditionUtil.Leaves(proxy.Condition))
                ValidateTokenString(context, condition.Value as string);
        }

        /// <summary>
        /// Reports, for the validator, each token in the values of the condition's clauses that the activity cannot
        /// use; the clauses are numbered on from number (which is left at the last), each named by collectionName's {0}.
        /// </summary>
        public static void GetConditionNames(TokenValidatorBase validator, ValidationContext context, CompositeConditionEx condition, ref int number, string collectionName)
        {
            if (condition == null)
                return;
            foreach (EntryConditionBase clause in ActivityConditionUtil.Leaves(condition))
            {
                number++;
                ValidateTokenString(validator, context, clause.Value as string, string.Format(collectionName, number + 1), null);
            }
        }
    }
}
