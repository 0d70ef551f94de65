/*
 * Adds a named property to a user provider's directory. Initialize collects the directory id and
 * the property data, rejects either when missing and checks the server-functions permission.
 * Execute forwards the property's name, display text and search value to the directory services
 * system.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that adds a workflow user provider property.
  /// </summary>
  internal sealed class AddUserProviderPropertyOperation : WcfOperationBase
  {
    /// <summary>
    /// The data to add.
    /// </summary>
    private ComponentModel.DataContracts.TrusteePropertyData data;

    /// <summary>
    /// The directory id to add.
    /// </summary>
    private Int32? directoryId;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.AddProviderProperty;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      directoryId = context.Parameters.GetIdParameter<Int32>();
      data = context.Parameters.GetParameter<ComponentModel.DataContracts.TrusteePropertyData>("Value");
      // Both parameters are read before either is checked, so when both are absent the Id error is
      // the one reported.
      if (!directoryId.HasValue)
        throw WER.NewArgumentNullException("Id");
      if (data == null)
        throw WER.NewArgumentNullException("Value");
      PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.OtherServerFunctionsFlag);
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      // directoryId.Value cannot throw here because Initialize already rejected a null id; only
      // three fields of the property data are passed on.
      system.AddProviderProperty(directoryId.Value, data.Name, data.Display, data.SearchValue);
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
