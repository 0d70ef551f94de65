namespace Obnevio.Workflow.Activities.MoveEntry
{
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Validates tokens in the move entry activity's destination path.
    /// </summary>
    public class MoveEntryValidator : TokenValidatorBase
    {
        /// <summary>
        /// Indicates whether repository information must loaded in order for the object to validate properly.
        /// </summary>
        /// <returns>True if repository information must be loaded.</returns>
        public override bool RequiresProfile()
        {
            return false;
        }

        /// <summary>
        /// Validates an instance of the move entry activity.
        /// </summary>
        /// <param name="context">The validation context that will be used while validating properties and proxy instance.</param>
        public override void Validate(ValidationContext context)
        {
            // Runs base validation first, then returns early for proxies that are not move entry
            // activities.
            base.Validate(context);

            MoveEntryTaskActivityProxy moveEntryActivity = context.Proxy as MoveEntryTaskActivityProxy;
            if (moveEntryActivity == null)
            {
                return;
            }

            // Validate destination path
            this.ValidateTokenString(context, moveEntryActivity.NewPath.Path, Resources.MoveEntryActivity_NewPath_Name, null);
        }
    }
}
