namespace Obnevio.Workflow.Activities.Versioning
{
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Validator for Version Control Activity
    /// </summary>
    public class VersionControlValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validate resolved tokens in activity proxy which handles Version Control Activity
        /// </summary>
        /// <param name="context">ValidationContext containing all its context.</param>
        public override void Validate(ValidationContext context)
        {
            // Base checks run for every proxy. The rest applies only to
            // VersionControlActivityProxy.
            base.Validate(context);

            var activity = context.Proxy as VersionControlActivityProxy;
            if (activity == null)
            {
                return;
            }

            // For Comment and Label
            base.ValidateTokenString(context, activity.Options.Comment, Workflow.CommonWorkflowStrings.Comment);
            // Labels get the same token check as Comment, reported under their own display name.
            base.ValidateTokenString(context, activity.Options.Labels, Workflow.CommonWorkflowStrings.Labels);
        }
    }
}
