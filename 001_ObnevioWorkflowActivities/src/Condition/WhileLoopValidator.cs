using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Design time validator for WhileLoopActivityProxy
    /// </summary>
    public class WhileLoopValidator : NonEmptyCompositeConditionValidator
    {
        /// <summary>
        /// Validates the composite condition activity and whether or not the maximum loops are valid. 
        /// </summary>
        /// <param name="context">ValidationContext</param>
        public override void Validate(ValidationContext context)
        {
            // The empty-body check in the base runs first; the limit is checked only when the
            // limit is enabled.
            base.Validate(context);

            var proxy = context.Proxy as WhileLoopActivityProxy;
            if (proxy == null)
            {
                return;
            }
            if (proxy.Options.MaxIterationsEnabled)
            {
                // The limit text is checked as a token string, and the repetition-limit label is
                // passed in for any message.
                ValidateTokenString(context, proxy.Options.MaxIterations, Resources.WhileLoopActivity_AdvancedOptions_RepetitionLimit);
            }
        }
    }
}
