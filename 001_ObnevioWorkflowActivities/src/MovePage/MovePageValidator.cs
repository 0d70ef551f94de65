namespace Obnevio.Workflow.Activities.MovePage
{
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Validation for Move Page.
    /// </summary>
    public class MovePageValidator : TokenValidatorBase
    {
        /// <summary>
        /// Move pages does not require a profile.
        /// </summary>
        /// <returns>Move pages does not require a profile, return false.</returns>
        public override bool RequiresProfile()
        {
            return false;
        }

        /// <summary>
        /// Validate the input fields.
        /// </summary>
        /// <param name="context">Validation context.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // Any other proxy type is skipped once the base checks have run.
            MovePageActivityProxy proxy = context.Proxy as MovePageActivityProxy;
            if (proxy == null)
            {
                return;
            }

            ValidateTokenString(context, proxy.PageRange, CommonWorkflowStrings.PageRange);

            // An insert index is checked only for Insert, because Prepend and Append ignore it.
            if (proxy.PageLocation.PageLocation == MovePageLocation.Insert)
            {
                ValidateTokenString(context, proxy.PageLocation.PageInsertIndex, Resources.MovePageActivity_PageLocation_Name);
            }
        }
    }
}
