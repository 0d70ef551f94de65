using Obnevio.Workflow;
using A = Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Validator class for a composite activity that cannot be empty.
    /// Checks that a activity that is a non empty composite has viable children.
    /// </summary>
    public class NonEmptyCompositeActivityValidator : LFValidatorBase
    {
        /// <summary>
        /// Validates that the context's proxy activity is not an empty composite.
        /// </summary>
        /// <param name="context">The validation context holding the activity proxy.</param>
        public override void ValidateDesign(ValidationContext context)
        {
            ICompositeActivityProxyEx proxyEx = context.Proxy as ICompositeActivityProxyEx;
            if (proxyEx == null)
            {
                // Activities that are not composite proxies are not checked.
                return;
            }

            // A null child list is reported the same way as an empty one.
            if (proxyEx.Children == null || proxyEx.Children.Count == 0)
            {
                AddError(new MetadataValidationError(ActivityWarnings.Validation_EmptyComposite, proxyEx), context);
            }
        }
    }
}
