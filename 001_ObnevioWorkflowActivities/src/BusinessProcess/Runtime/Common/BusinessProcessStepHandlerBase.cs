/*
 * Resolves a participant, given by account name or trustee id, into a LookupTrustee record for
 * business process steps. FindTrustee first asks the directory services system across all
 * providers, filtered by MatchRepositoryGuid to those belonging to the current repository. If
 * nothing is found and a connection exists, it resolves the trustee in the repository and builds a
 * WorkflowUser from its attributes. When email, display name or working folder is still empty,
 * LDAP and then Workflow provider lookups fill in only the empty fields, and matches with a
 * different id are discarded. Any exception is traced and yields null.
 */
using System;

using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
  /// <summary>
  /// This class provides step related functionality for business processes.
  /// </summary>
  internal class BusinessProcessStepHandlerBase : BusinessProcessHandlerBase
  {
    #region constructor

    /// <summary>
    /// Passes null for the base handler's third argument; derived step handlers reuse this
    /// constructor.
    /// </summary>
    public BusinessProcessStepHandlerBase(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module, null)
    {
    }

    #endregion

    #region step handling methods

    /// <summary>
    /// Returns null when no source yields a user or when any step throws. accountName takes
    /// precedence: trusteeId is only used when the name is null or empty and the directory lookup
    /// found nothing.
    /// </summary>
    protected LookupTrustee FindTrustee(string accountName, string trusteeId)
    {
      try
      {
        DirectoryServicesSystem dsSystem = ServerApplication.GetSystem<DirectoryServicesSystem>();
        // Without a connection the empty string is passed as state, and MatchRepositoryGuid then
        // accepts every provider.
        string repositoryGUID = Connection != null ? Connection.Repository.GUID : string.Empty;

        //Let's check the WORKFLOW and LDAP providers first
        WorkflowUser dsUser = dsSystem.RetrieveUserFromAccountName(
            accountName,
            UserProviderType.All,
            MatchRepositoryGuid,
            repositoryGUID);

        // These flags steer the fallback lookups below: needLookup skips the LDAP lookup and
        // isGroup skips the Workflow lookup.
        var needLookup = false;
        var isGroup = false;

        //Let's check the LF Repository if we have it
        if (dsUser == null && Connection != null)
        {
          ILFSecurableTrustee lfTrustee = null;
          if (!string.IsNullOrEmpty(accountName))
          {
            //We try this twice in two different ways in case the domain is in a differnet format.
            var repository = Connection.Repository;
            // A name that does not resolve as given and has no backslash is retried with the
            // process's domain prefixed, e.g. "acct" becomes "MYDOMAIN\acct"; the rewritten name
            // is also what the fallback lookups later use.
            if (!repository.TryResolveTrusteeByName(accountName, out lfTrustee))
            {
              if (!accountName.Contains("\\"))
              {
                accountName = string.Format("{0}\\{1}", Environment.UserDomainName, accountName);
                lfTrustee = repository.GetTrusteeByName(accountName);
              }//if
            }//if
          }//if
          else if (!string.IsNullOrEmpty(trusteeId))
          {
            int sid;
            // A numeric id is taken as the repository's integer trustee id; any other text is
            // passed as a SID string.
            if (int.TryParse(trusteeId, out sid))
            {
              lfTrustee = Connection.Repository.GetTrustee(sid);
            }//if
            else
            {
              lfTrustee = Connection.Repository.GetTrusteeBySID(trusteeId);
            }//else
          }//else if

          if (lfTrustee != null)
          {
            dsUser = new WorkflowUser();
            dsUser.AccountName = lfTrustee.Name;
            string value;
            // Each attribute prefers the [Workflow]-prefixed value, then the plain one. Display
            // name finally falls back to the account name, while working folder may stay unset.
            if (lfTrustee.TryGetAttributeValue("[Workflow]DisplayName", out value) && !string.IsNullOrEmpty(value))
            {
              dsUser.DisplayName = value;
            }
            else if (lfTrustee.TryGetAttributeValue("DisplayName", out value) && !string.IsNullOrEmpty(value))
            {
              dsUser.DisplayName = value;
            }
            else
            {
              dsUser.DisplayName = dsUser.AccountName;
            }

            if (lfTrustee.TryGetAttributeValue("[Workflow]WorkingFolder", out value) && !string.IsNullOrEmpty(value))
            {
              dsUser.WorkingFolder = value;
            }
            else if (lfTrustee.TryGetAttributeValue("WorkingFolder", out value) && !string.IsNullOrEmpty(value))
            {
              dsUser.WorkingFolder = value;
            }

            // Email also tries [FORMS]Email and, unlike the other attributes, rejects
            // whitespace-only values.
            if (lfTrustee.TryGetAttributeValue("[Workflow]Email", out value) && !string.IsNullOrWhiteSpace(value))
            {
              dsUser.Email = value;
            }
            else if (lfTrustee.TryGetAttributeValue("[FORMS]Email", out value) && !string.IsNullOrWhiteSpace(value))
            {
              dsUser.Email = value;
            }
            else if (lfTrustee.TryGetAttributeValue("Email", out value) && !string.IsNullOrWhiteSpace(value))
            {
              dsUser.Email = value;
            }//if

            dsUser.Id = lfTrustee.SID;
            // Qualified name is "$LF:" followed by repository GUID, database, server, SID and
            // name, separated by backslashes.
            dsUser.QualifiedName = string.Format(
                "$LF:{0}\\{1}\\{2}\\{3}\\{4}",
                Connection.Repository.GUID,
                Connection.Repository.DatabaseName,
                Connection.Repository.ServerName,
                lfTrustee.SID,
                lfTrustee.Name);
            dsUser.IsGroup = !lfTrustee.IsUser;

            // A repository User sets needLookup, so the LDAP fallback is skipped; an Alias sets
            // isGroup, so the Workflow fallback is skipped.
            if (lfTrustee.TrusteeType == LFTrusteeType.User)
            {
              needLookup = true;
            }//if
            else if (lfTrustee.TrusteeType == LFTrusteeType.Alias)
            {
              isGroup = true;
            }//if
          }//if
        }//if

        if (dsUser != null)
        {
          //This is a fall back to insure all information is retrieved.
          if (string.IsNullOrEmpty(dsUser.Email) || string.IsNullOrEmpty(dsUser.DisplayName) || string.IsNullOrEmpty(dsUser.WorkingFolder))
          {
            WorkflowUser dsUserFromLookup = null;
            // A user whose LFUserType property is "LF" sets both flags, so neither fallback lookup
            // runs.
            if (dsUser.OtherProperties.ContainsKey("LFUserType") && dsUser.OtherProperties["LFUserType"] == "LF")
            {
              needLookup = true;
              isGroup = true;
            }

            if (!needLookup)
            {
              dsUserFromLookup = dsSystem.RetrieveUserFromAccountName(accountName, UserProviderType.LDAP);
              if (dsUserFromLookup != null)
              {
                // An LDAP match whose objectSid differs from the user's id is dropped so fields
                // are not copied from another account; a match without objectSid is kept.
                if (dsUserFromLookup.OtherProperties.ContainsKey("objectSid")
                    && dsUser.Id != dsUserFromLookup.OtherProperties["objectSid"])
                {
                  dsUserFromLookup = null;//Different account to try to fallback against.
                }//if
              }//if
            }//if

            //We only check the Workflow DS if this is not an Alias and we did not find something.
            if (dsUserFromLookup == null && !isGroup)
            {
              dsUserFromLookup = dsSystem.RetrieveUserFromAccountName(accountName, UserProviderType.Workflow);

              if (dsUserFromLookup != null)
              {
                // A Workflow match is kept only when its id equals the user's id.
                if (dsUserFromLookup.Id != dsUser.Id)
                {
                  dsUserFromLookup = null;
                }//if
              }//if
            }//if

            // Only fields that are still empty are overwritten, so values found earlier win.
            if (dsUserFromLookup != null)
            {
              if (string.IsNullOrEmpty(dsUser.Email))
              {
                dsUser.Email = dsUserFromLookup.Email;
              }
              if (string.IsNullOrEmpty(dsUser.DisplayName))
              {
                dsUser.DisplayName = dsUserFromLookup.DisplayName;
              }
              if (string.IsNullOrEmpty(dsUser.WorkingFolder))
              {
                dsUser.WorkingFolder = dsUserFromLookup.WorkingFolder;
              }
            }//if
          }//if
        }//if

        if (dsUser != null)
        {
          var lookup = new LookupTrustee();
          lookup.AccountName = dsUser.AccountName;
          lookup.DefaultFolder = dsUser.WorkingFolder;
          lookup.DisplayName = dsUser.DisplayName;
          lookup.Email = dsUser.Email;
          lookup.Id = dsUser.Id;
          lookup.IsGroup = dsUser.IsGroup;
          lookup.QualifiedName = dsUser.QualifiedName;
          // WorkingFolder and DefaultFolder both carry the user's working folder.
          lookup.WorkingFolder = lookup.DefaultFolder;
          return lookup;
        }//if
      }
      catch (Exception ex)
      {
        // The exception is not rethrown, so to callers a failure looks the same as a trustee that
        // was not found.
        WfLog.Trace(ex);

      }//catch

      return null;
    }//FindTrustee


    /// <summary>
    /// Accepts a provider whose UniqueIdentifier equals the repository GUID passed as state, or any
    /// provider when state is the empty string.
    /// </summary>
    private static bool MatchRepositoryGuid(WorkflowUserProvider provider, WorkflowUser user, object state)
    {
      return object.Equals(provider.UniqueIdentifier, state) || object.Equals(string.Empty, state);
    }




    #endregion
  }//BusinessProcessStepHandlerBase class


}//namespace
