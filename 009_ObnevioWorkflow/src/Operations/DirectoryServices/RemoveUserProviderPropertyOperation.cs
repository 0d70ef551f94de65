/*
 * Removes one named property from a user provider's directory. Initialize reads the directory id
 * and the property name, rejects either when missing and checks the server-functions permission.
 * Execute passes both to the directory services system.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that removes a provider property from a user provider.
  /// </summary>
  internal sealed class RemoveUserProviderPropertyOperation : WcfOperationBase
  {
    /// <summary>
    /// The directory to remove.
    /// </summary>
    private Int32? directoryId;

    /// <summary>
    /// The property name to remove.
    /// </summary>
    private String propertyName;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.RemoveProviderProperty;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      directoryId = context.Parameters.GetIdParameter<Int32>();
      propertyName = context.Parameters.GetNameParameter();
      if (!directoryId.HasValue)
        throw WER.NewArgumentNullException("Id");
      // Only null is rejected; an empty name passes through to RemoveProviderProperty.
      if (propertyName == null)
        throw WER.NewArgumentNullException("Name");
      PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.OtherServerFunctionsFlag);
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      // directoryId always has a value at this point because Initialize throws on a null id.
      system.RemoveProviderProperty(directoryId.Value, propertyName);
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
