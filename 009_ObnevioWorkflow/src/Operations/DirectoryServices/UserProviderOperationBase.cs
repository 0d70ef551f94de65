/*
 * Shared base for operations that target one user provider by id or by qualified name. Initialize
 * reads both parameters, checks that at least one is present and checks the server-functions
 * permission. It then exposes both values to subclasses through read-only properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation related to user providers.
  /// </summary>
  internal abstract class UserProviderOperationBase : WcfOperationBase
  {
    /// <summary>
    /// The qualified name.
    /// </summary>
    private String qualifiedName;

    /// <summary>
    /// The qualified name.
    /// </summary>
    protected String QualifiedName => qualifiedName;

    /// <summary>
    /// The provider id.
    /// </summary>
    private Int32? providerId;

    /// <summary>
    /// The provider id.
    /// </summary>
    protected Int32? ProviderId => providerId;

    /// <summary>
    /// Gets whether an id is required.
    /// </summary>
    protected virtual Boolean IdRequired => true;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      qualifiedName = context.Parameters.GetNameParameter();
      providerId = context.Parameters.GetIdParameter<Int32>();
      // An empty name counts as missing. The error is raised only when neither value is given and
      // IdRequired is true, so a subclass returning false from IdRequired may receive neither.
      if (!providerId.HasValue && String.IsNullOrEmpty(qualifiedName) && IdRequired)
        throw WER.NewArgumentNullException("Id");
      PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.OtherServerFunctionsFlag);
      base.Initialize(context);
    }
  }
}
