/*
 * Looks up workflow users through a named provider and returns them as a pending binary download.
 * Initialize only stores the query. Execute resolves the provider and collects matches into
 * exactly one of two lists, chosen by ReturnProxiesOnly. It then converts them into data
 * contracts, places the resulting download on the context and returns its transfer id so the
 * caller can fetch the items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obnevio.Workflow.Connection;


namespace Obnevio.Workflow.Operations.DirectoryServices
{
  /// <summary>
  /// Represents an operation that searches for workflow users.
  /// </summary>
  internal sealed class SearchForWorkflowUsersOperation : WcfOperationBase
  {
    /// <summary>
    /// The query to use.
    /// </summary>
    private ComponentModel.DataContracts.WorkflowUserDomainQuery query;

    /// <inheritdoc />
    protected override KnownOperation Operation => KnownOperation.SearchForWorkflowUsers;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      query = context.Parameters.GetParameter<ComponentModel.DataContracts.WorkflowUserDomainQuery>("Value");
      if (query == null)
        throw WER.NewArgumentNullException("Value");
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      ComponentModel.DirectoryServices.WorkflowUserProvider provider = UserManager.GetProvider(query.ProviderName);
      // An unknown provider name fails with error 171 before any lookup is made.
      if (provider == null)
        throw WER.NewInvalidOperationException(171);
      List<ComponentModel.DirectoryServices.WorkflowUser> workflowUsers = null;
      List<ComponentModel.DirectoryServices.WorkflowUserProxy> proxies = null;
      // Exactly one of the two lists is created, and the later conversion tests whether proxies is
      // null to tell which kind of result was requested.
      if (query.ReturnProxiesOnly)
        proxies = new List<ComponentModel.DirectoryServices.WorkflowUserProxy>();
      else
        workflowUsers = new List<ComponentModel.DirectoryServices.WorkflowUser>();
      // The query fields are tried in a fixed order: a user id wins over a qualified name, and a
      // property search runs only when both are null. A lookup that finds nothing leaves the list
      // empty rather than failing.
      if (query.UserId != null)
      {
        ComponentModel.DirectoryServices.WorkflowUser user;
        if (provider.TryGetUserFromId(query.UserId, out user))
        {
          // A proxy is built from just the qualified name, display name and group flag of the
          // resolved user.
          if (query.ReturnProxiesOnly)
            proxies.Add(new ComponentModel.DirectoryServices.WorkflowUserProxy(user.QualifiedName, user.DisplayName, user.IsGroup));
          else
            workflowUsers.Add(user);
        }
      }
      else if (query.QualifiedName != null)
      {
        ComponentModel.DirectoryServices.WorkflowUser user;
        if (provider.TryResolveQualifiedName(query.QualifiedName, out user))
        {
          if (query.ReturnProxiesOnly)
            proxies.Add(new ComponentModel.DirectoryServices.WorkflowUserProxy(user.QualifiedName, user.DisplayName, user.IsGroup));
          else
            workflowUsers.Add(user);
        }
      }
      else
      {
        List<ComponentModel.DirectoryServices.WorkflowUserProxy> userProxyList = provider.SearchForUsers(query.Property, query.QueryValue, query.AdditionalProxyProperties);
        if (query.ReturnProxiesOnly)
        {
          proxies.AddRange(userProxyList);
        }
        else
        {
          // For full users, each proxy is resolved again by qualified name, and proxies that fail
          // to resolve are dropped; three hits with one unresolvable name give two users.
          foreach (ComponentModel.DirectoryServices.WorkflowUserProxy userProxy in userProxyList)
          {
            ComponentModel.DirectoryServices.WorkflowUser user;
            if (provider.TryResolveQualifiedName(userProxy.QualifiedName, out user))
              workflowUsers.Add(user);
          }
        }
      }
      List<ComponentModel.DataContracts.TrusteeSearchResultData> trusteeResultData = null;
      List<ComponentModel.DataContracts.TrusteeData> trusteeData = null;
      if (proxies != null)
      {
        trusteeResultData = new List<ComponentModel.DataContracts.TrusteeSearchResultData>(proxies.Count);
        foreach (ComponentModel.DirectoryServices.WorkflowUserProxy userProxy in proxies)
        {
          ComponentModel.DataContracts.TrusteeSearchResultData data = userProxy.CreateDownloadData();
          trusteeResultData.Add(data);
        }
      }
      else
      {
        trusteeData = new List<ComponentModel.DataContracts.TrusteeData>(workflowUsers.Count);
        foreach (ComponentModel.DirectoryServices.WorkflowUser user in workflowUsers)
        {
          ComponentModel.DataContracts.TrusteeData data = Runtime.DirectoryServicesSystem.CreateDownload(user);
          trusteeData.Add(data);
        }
      }
      BinaryFileDownload download;
      if (trusteeResultData != null)
        download = new BinaryFileDownload(trusteeResultData.ToArray());
      else
        download = new BinaryFileDownload(trusteeData.ToArray());
      // The download is kept on the context and only its transfer id is returned, so the results
      // travel separately from the operation result.
      context.PendingDownload = download;
      return WcfOperationResult.Create(download.TransferId);
    }
  }
}
