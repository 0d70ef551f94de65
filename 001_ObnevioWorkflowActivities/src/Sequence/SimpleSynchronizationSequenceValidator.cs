/*
 * Validates a synchronization sequence activity. After the base checks, it checks the
 * locking-criteria token string of the activity's options, skips that check for proxies of any
 * other type, and needs no profile.
 */
namespace Obnevio.Workflow.Activities.Sequence
{
  using Obnevio.Workflow.ComponentModel;

  public class SimpleSynchronizationSequenceValidator : TokenValidatorBase
  {
    public override bool RequiresProfile()
    {
      return false;
    }

    public override void Validate(Workflow.ValidationContext context)
    {
      base.Validate(context);

      SimpleSynchronizationSequenceProxy activity = context.Proxy as SimpleSynchronizationSequenceProxy;
      if (activity == null)
      {
        return;
      }

      this.ValidateTokenString(
        context,
        activity.Options.LockingCriteria,
        Resources.SynchronizationActivity_Options);
    }
  }
}
