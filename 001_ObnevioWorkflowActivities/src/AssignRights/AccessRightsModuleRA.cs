/*
 * Changes a repository entry's access rights for one trustee. The trustee becomes a Windows
 * account if its name contains a backslash, and a repository account reference otherwise. In
 * remove mode it strips that trustee's rules. In add mode it merges the trustee's current explicit
 * rules with the requested rights into at most one allow rule and one deny rule. In both modes the
 * edited security is written back to the entry and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security;

using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.AssignRights
{
    /// <summary>
    /// Holds no state and its Dispose does nothing, so one instance can serve any number of
    /// SetRights calls.
    /// </summary>
    public class AccessRightsModuleRA : IDisposable
    {
        // Constructor
        public AccessRightsModuleRA()
        {
        }

        // Dispose method
        public void Dispose()
        {
        }

        // Method to Set Access Rights
        public void SetRights(ILFEntry sourceEntry, IEnumerable<AccessRightInformation> accessRights, string trustee, bool addRights, LFEntryAceScope scope, bool inheritRights)
        {
            if (sourceEntry == null)
            {
                throw Workflow.WER.NewArgumentNullException("sourceEntry");
            }

            // The cast throws if the entry does not also implement IEntryInfo, which is needed to
            // read and write its access control.
            IEntryInfo sourceEntryInfo = (IEntryInfo)sourceEntry;

            if (accessRights == null)
            {
                throw Workflow.WER.NewArgumentNullException("accessRights");
            }

            if (string.IsNullOrEmpty(trustee))
            {
                throw Workflow.WER.NewArgumentNullException("trustee");
            }

            // Exactly one of ntAccount and accountReference ends up set, and later steps branch on
            // whether accountReference is null.
            NTAccount ntAccount = null;
            LFAccountReference accountReference = null;
            LFEntrySecurity entrySecurity;

            // Determine Whether to Create an NTAccount or a Obnevio Account
            if (trustee.Contains("\\"))
            {
                // Found some cases where everyone wasn't mapping correctly
                if (string.Equals(@"\Everyone", trustee, StringComparison.OrdinalIgnoreCase))
                {
                    // Resolving the world SID gives the account name the local system uses for
                    // everyone, instead of relying on the literal text.
                    SecurityIdentifier EveryoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    ntAccount = EveryoneSid.Translate(typeof(NTAccount)) as NTAccount;
                }
                else 
                {
                    ntAccount = new NTAccount(trustee);

                    try
                    {
                        // Only names with an empty domain part, such as a leading backslash, get
                        // the SID round-trip, so the world group resolves to its system name.
                        if (trustee.StartsWith(@"\"))
                        {
                            SecurityIdentifier sid = ntAccount.Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;

                            if (sid != null && sid.IsWellKnown(WellKnownSidType.WorldSid))
                            {
                                ntAccount = sid.Translate(typeof(NTAccount)) as NTAccount;
                            }
                        }
                    }
                    catch
                    {
                    }    // Catch to prevent workflow failure; only the translations can fail here
                }
            }
            else
            {
                // Names without a backslash are resolved by the repository the entry belongs to.
                accountReference = sourceEntry.Connection.Repository.CreateAccountReference(trustee);
            }

            entrySecurity = sourceEntryInfo.GetAccessControl();

            if (!addRights)
            {
                // Only explicit rules are read; inherited rules are neither counted nor removed
                // here.
                LFAccessRuleCollection accessRules = entrySecurity.GetAccessRules(true, false);

                foreach (LFEntryAccessRule rule in accessRules)
                {
                    LFEntryAccessRule ruleClone;

                    if (accountReference == null)
                    {
                        // Each pass builds a rule for the trustee with the requested scope and
                        // passes it to RemoveAccessRuleAll; the entries in accessRights are not
                        // used in this branch.
                        ruleClone = sourceEntry.Connection.Repository.CreateEntryAccessRule(ntAccount, LFAccessRight.Edit, scope, AccessControlType.Allow);
                    }
                    else
                    {
                        ruleClone = sourceEntry.Connection.Repository.CreateEntryAccessRule(accountReference, LFAccessRight.Edit, scope, AccessControlType.Allow);
                    }

                    entrySecurity.RemoveAccessRuleAll(ruleClone);
                }
            }
            else
            {
                LFAccessRight allowRights = LFAccessRight.None;
                LFAccessRight denyRights = LFAccessRight.None;

                LFAccessRuleCollection accessRules = entrySecurity.GetAccessRules(true, false);
                // For a Windows account the comparison uses the trustee text exactly as passed in,
                // not a translated name.
                string currentTrustee = accountReference != null ? accountReference.AccountName : trustee;

                Dictionary<LFAccessRight, List<LFEntryAccessRule>> currentRights = new Dictionary<LFAccessRight, List<LFEntryAccessRule>>();

                List<LFEntryAccessRule> rulesToRemove = new List<LFEntryAccessRule>();

                // Documents cannot carry folder scopes, so a non-folder always matches and writes
                // rules with the default scope.
                if (sourceEntry.EntryType != LFEntryType.Folder)
                {
                    scope = LFEntryAceScope.Default;
                }

                foreach (LFEntryAccessRule rule in accessRules)
                {
                    // Matching is case-insensitive on the account name and requires the same
                    // scope. Rules with another scope stay untouched.
                    if (string.Equals(rule.AccountReference.AccountName, currentTrustee, StringComparison.OrdinalIgnoreCase) && rule.Scope == scope)
                    {
                        rulesToRemove.Add(rule);

                        if (rule.AccessControlType == AccessControlType.Allow)
                        {
                            allowRights = allowRights | rule.AccessRights;
                        }
                        else if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            denyRights = denyRights | rule.AccessRights;
                        }
                    }
                }

                // Entries whose Access is null are skipped. Allow and deny take a right out of the
                // opposite set, and Deny is applied second, so an entry with both flags ends up
                // denied. For example, existing allow A|B plus a request to deny B gives allow A
                // and deny B.
                foreach (AccessRightInformation rightInfo in accessRights)
                {
                    if (rightInfo.Access != null)
                    {
                        if (rightInfo.Allow)
                        {
                            allowRights = allowRights | rightInfo.AccessRight;
                            denyRights = denyRights & ~rightInfo.AccessRight;
                        }

                        if (rightInfo.Deny)
                        {
                            denyRights = denyRights | rightInfo.AccessRight;
                            allowRights = allowRights & ~rightInfo.AccessRight;
                        }
                    }
                }

                LFEntryAccessRule allowRule = null;
                LFEntryAccessRule denyRule = null;

                // A combined set equal to None produces no rule, so clearing every right leaves
                // the trustee with no rule at this scope.
                if (accountReference != null)
                {
                    if (allowRights != LFAccessRight.None)
                    {
                        allowRule = sourceEntry.Connection.Repository.CreateEntryAccessRule(accountReference, allowRights, scope, AccessControlType.Allow);
                    }

                    if (denyRights != LFAccessRight.None)
                    {
                        denyRule = sourceEntry.Connection.Repository.CreateEntryAccessRule(accountReference, denyRights, scope, AccessControlType.Deny);
                    }
                }
                else
                {
                    if (allowRights != LFAccessRight.None)
                    {
                        allowRule = sourceEntry.Connection.Repository.CreateEntryAccessRule(ntAccount, allowRights, scope, AccessControlType.Allow);
                    }

                    if (denyRights != LFAccessRight.None)
                    {
                        denyRule = sourceEntry.Connection.Repository.CreateEntryAccessRule(ntAccount, denyRights, scope, AccessControlType.Deny);
                    }
                }

                // Inheritance from the parent is blocked when inheritRights is false.
                entrySecurity.SetAccessRuleProtection(!inheritRights, false);

                // The old matched rules are removed before the merged ones are set, so the result
                // replaces the trustee's rights instead of adding to them.
                foreach (LFEntryAccessRule rule in rulesToRemove)
                {
                    entrySecurity.RemoveAccessRule(rule);
                }

                if (allowRule != null)
                {
                    entrySecurity.SetAccessRule(allowRule);
                }

                if (denyRule != null)
                {
                    entrySecurity.SetAccessRule(denyRule);
                }
            }

            // The edits exist only on the local security object until they are written back to the
            // entry here and saved.
            sourceEntryInfo.SetAccessControl(entrySecurity);
            sourceEntryInfo.Save();
        }
    }
}
