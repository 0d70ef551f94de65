using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Conditions;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Validator for activities which have a event of execution type composite condition and may not be empty.
    /// </summary>
    public class NonEmptyCompositeConditionValidator : ConditionValidator
    {
        /// <inherits/>
        public override void ValidateDesign(ValidationContext context)
        {
            // Base condition validation runs first; activities that are not composite are then
            // skipped.
            base.ValidateDesign(context);
            var composite = context.Proxy as ICompositeActivityProxyEx;
            if (composite == null)
            {
                return;
            }
            //If the activity is empty, add an error to the validator
            if (composite.Children == null || composite.Children.Count == 0)
            {
                // A loop with no child activities is an error, and the same holds when Children is
                // null.
                AddError(new MetadataValidationError(ActivityWarnings.Validation_EmptyComposite, composite), context);
            }
        }
    }
}
