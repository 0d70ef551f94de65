/*
 * Removes a user provider, using the id and qualified name that UserProviderOperationBase
 * collected and validated.
 */
using System.Diagnostics.CodeAnalysis;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that deletes a user provider.
  /// </summary>
  internal sealed class DeleteUserProviderOperation : UserProviderOperationBase
  {
    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.RemoveUserProvider;

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      Runtime.DirectoryServicesSystem system = ServerApplication.GetSystem<Runtime.DirectoryServicesSystem>();
      // An id wins over a name when both are given; Initialize guarantees that a missing id means
      // a non-empty name.
      if (ProviderId.HasValue)
        system.RemoveProvider(ProviderId.Value);
      else
        system.RemoveProviderByQualifiedName(QualifiedName);
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
