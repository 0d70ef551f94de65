namespace Obnevio.Workflow.Activities.RenameEntry
{
	using Obnevio.Workflow;
	using Obnevio.Workflow.ComponentModel;

	/// <summary>
	/// Defines a class that performs validations specific to the RenameEntryActivity.
	/// </summary>
	public class RenameEntryValidator : TokenValidatorBase
	{
		/// <summary>
		/// Indicates that this validator does not require a repository profile.
		/// </summary>
		public override bool RequiresProfile()
		{
			// Only the token syntax of the new name is checked, so no repository profile is
			// needed.
			return false;
		}

		/// <summary>
		/// This method is called after the default behavior. 
		/// This method derived from base class is overridden.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public override void Validate(ValidationContext context)
		{
			base.Validate(context);

			// Validation of the new name is skipped when the proxy is not a
			// RenameEntryActivityProxy.
			RenameEntryActivityProxy rename = context.Proxy as RenameEntryActivityProxy;
			if (rename == null)
			{
				// Defensive, we should never hit this.
				return;
			}

			this.ValidateTokenString(context, rename.NewName, Resources.RenameEntryActivity_NewName_Name);
		}
	}
}
