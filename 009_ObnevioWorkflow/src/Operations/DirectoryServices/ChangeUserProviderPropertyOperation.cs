/*
 * Edits a property of a user provider's directory. Initialize reads the directory id and the
 * replacement property data, rejects either if missing and checks the server-functions permission.
 * Execute then passes the id and the whole data object to the directory services system.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that changes a workflow user provider property.
  /// </summary>
  internal sealed class ChangeUserProviderPropertyOperation : Obnevio.Workflow.Connection.WcfOperationBase
  {
    /// <summary>
    /// The directory id to change.
    /// </summary>
    private Int32 directoryId;

    /// <summary>
    /// The data to change.
    /// </summary>
    private ComponentModel.DataContracts.TrusteePropertyData data;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.EditProviderProperty;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      Int32? idParameter = context.Parameters.GetIdParameter<Int32>();
      data = context.Parameters.GetParameter<ComponentModel.DataContracts.TrusteePropertyData>("Value");
      if (!idParameter.HasValue)
        throw WER.NewArgumentNullException("Id");
      if (data == null)
        throw WER.NewArgumentNullException("Value");
      // The id is unwrapped into a plain Int32 only after both checks pass, so Execute never deals
      // with a null id.
      directoryId = idParameter.Value;
      PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.OtherServerFunctionsFlag);
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      // The complete property data object is handed over, whereas the add operation passes only
      // the name, display and search value.
      system.EditProviderProperty(directoryId, data);
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
