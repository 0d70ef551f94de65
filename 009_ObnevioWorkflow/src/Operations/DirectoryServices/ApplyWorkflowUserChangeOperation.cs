/*
 * Applies a change set to one workflow user. Initialize reads the change set from the "Value"
 * parameter and rejects a missing one. Execute resolves the provider named in the change set, then
 * lets that provider apply the changes to the given user.
 */
using System.Diagnostics.CodeAnalysis;
using Obnevio.Serialization;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that applies workflow user changes.
  /// </summary>
  internal sealed class ApplyWorkflowUserChangeOperation : WcfOperationBase
  {
    /// <summary>
    /// The user changes to apply.
    /// </summary>
    private ComponentModel.DataContracts.WorkflowUserChanges userChanges;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.ApplyWorkflowUserChanges;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      userChanges = context.Parameters.GetParameter<ComponentModel.DataContracts.WorkflowUserChanges>("Value");
      if (userChanges == null)
        throw WER.NewArgumentNullException("Value");
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      ComponentModel.DirectoryServices.WorkflowUserProvider provider = system.GetProvider(userChanges.Provider);
      // An unknown provider name fails with error 589, so no changes are applied.
      if (provider == null)
        throw WER.NewInvalidOperationException(589);
      // The provider itself, not the directory services system, carries out the change for
      // userChanges.User.
      provider.ApplyChanges(userChanges.User, userChanges.Changes);
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
