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
    }
}
