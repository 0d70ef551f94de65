/*
 * Registers a new workflow user provider. Initialize reads the provider options from the "Value"
 * parameter, rejects a missing value and checks the server-functions permission. Execute passes
 * the stored options to the directory services system and returns the new provider's id.
 */
using System.Diagnostics.CodeAnalysis;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that adds a workflow user provider.
  /// </summary>
  internal sealed class AddUserProviderOperation : WcfOperationBase
  {
    /// <summary>
    /// The user provider to add.
    /// </summary>
    private ComponentModel.DataContracts.UserProviderOptionsData providerData;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.AddUserProvider;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      providerData = context.Parameters.GetParameter<ComponentModel.DataContracts.UserProviderOptionsData>("Value");
      if (providerData == null)
        throw WER.NewArgumentNullException("Value");
      PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.OtherServerFunctionsFlag);
      // The base class is initialized only after validation and the permission check succeed, so a
      // failed check never reaches base.Initialize.
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      ComponentModel.DirectoryServices.WorkflowUserProvider proxy = system.AddProvider(providerData);
      // Only the provider's id goes back to the caller, not the provider object.
      return WcfOperationResult.Create(proxy.Id);
    }
  }
}
