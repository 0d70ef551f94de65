namespace Obnevio.Workflow.Activities.Versioning
{
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Validator for Retrieve Version History Activity. Validates the tokens in the number of versions to retrieve.
    /// </summary>
    public class RetrieveVersionHistoryValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validate resolved tokens in activity proxy which handles Retrieve Version History Activity.
        /// </summary>
        /// <param name="context">ValidationContext containing all its context.</param>
        public override void Validate(ValidationContext context)
        {
            // Base validation runs first, even when the proxy is of another type.
            base.Validate(context);

            var activity = context.Proxy as RetrieveVersionHistoryActivityProxy;
            if (activity == null)
            {
                return;
            }

            // Only the number-of-versions text is checked for tokens here. The column choice is
            // checked in the proxy's ValidateProperty.
            base.ValidateTokenString(
                context,
                activity.Options.NumberOfVersionsToGet,
                null,
                null);
        }
    }
}
