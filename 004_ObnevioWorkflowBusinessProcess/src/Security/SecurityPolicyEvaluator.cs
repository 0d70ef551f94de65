/*
 * Decides whether a trustee, identified by its SID string, holds a given access right under a
 * security policy document, and which entry rights the policy entries it passes through require.
 * IsAuthorizedInternal checks the trustee's own entry, then walks its groups breadth-first through
 * IsGroupAuthorized, then the Everyone SID. Group lookups come from the group provider through
 * GetGroups. Results are cached per SID and access type in securityCache, entry rights per SID and
 * access type in entryRightsCache, and group lists in groupCache. The cached overloads use the
 * document set by the constructor or Initialize, while the overloads taking a document or XML
 * compute from it without reading or writing the result caches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Security
{
    /// <summary>
    /// Determines the access rights of a security identifier from the information provided
    /// in a Security Policy.
    /// </summary>
    [Guid("c45ad859-47b4-43d7-9444-5f5f62d94a42")]
    public class SecurityPolicyEvaluator : ISecurityPolicyEvaluator
    {
        /// Dictionary of SID->Right->Allowed/Denied
        private class ProcessSecurityCache : Dictionary<SecurityPolicyAccessType, SecurityPolicyAuthorization>
        {
        }

        /// <summary>
        /// Keyed by SID string ignoring case, so differently cased SIDs share one cache entry.
        /// </summary>
        private class TrusteeSecurityCache : Dictionary<string, ProcessSecurityCache>
        {
            public TrusteeSecurityCache()
                : base(StringComparer.OrdinalIgnoreCase)
            {
            }
        }

        /// <summary>
        /// Keyed by the SID, "|" and the access type's name, and holds the entry rights gathered
        /// for that pair.
        /// </summary>
        private class TrusteeEntryRightsCache : Dictionary<string, HashSet<string>>
        {
            public TrusteeEntryRightsCache()
                : base(StringComparer.OrdinalIgnoreCase)
            {
            }
        }

        /// <summary>
        /// Maps a trustee identifier to the group SIDs the group provider returned for it.
        /// </summary>
        private class GroupCache : Dictionary<string, List<string>>
        {
            public GroupCache()
                : base(StringComparer.OrdinalIgnoreCase)
            {
            }
        }

        private SecurityPolicyDocument securityPolicy;
        private ISecurityGroupProvider securityProvider;
        TrusteeSecurityCache securityCache = new TrusteeSecurityCache();
        TrusteeEntryRightsCache entryRightsCache = new TrusteeEntryRightsCache();
        GroupCache groupCache = new GroupCache();

        /// <summary>
        /// Sets neither a policy nor a group provider; the SID-based checks need a policy from
        /// Initialize(string, ...) and a provider before they run.
        /// </summary>
        public SecurityPolicyEvaluator()
        { }

        public SecurityPolicyEvaluator(ISecurityGroupProvider securityProvider)
        {
            this.securityProvider = securityProvider;
        }

        public SecurityPolicyEvaluator(SecurityPolicyDocument securityPolicy, ISecurityGroupProvider securityProvider)
        {
            this.securityPolicy = securityPolicy;
            this.securityProvider = securityProvider;
        }

        public void Initialize(ISecurityGroupProvider securityProvider)
        {
            this.securityProvider = securityProvider;
        }

        public void Initialize(string securityDocumentXml, ISecurityGroupProvider securityProvider)
        {
            var doc = new SecurityPolicyDocument();
            doc.LoadXml(securityDocumentXml);

            // Fields are assigned only after LoadXml succeeds, so XML that fails to load leaves
            // the old policy and caches in place.
            this.securityPolicy = doc;
            this.securityProvider = securityProvider;
            // Cached results depend on the old policy, so they are dropped; the group cache is
            // kept because group lists come from the provider, not the policy.
            this.ClearSecurityCache();
        }

        public void ClearSecurityCache()
        {
            this.securityCache.Clear();
            this.entryRightsCache.Clear();
        }

        public void ClearGroupCache()
        {
            // Group lists stay cached until this is called, so membership changes at the provider
            // are not seen before then.
            this.groupCache.Clear();
        }

        public bool IsAuthorized(SecurityIdentifier securityIdentifier, SecurityPolicyAccessType accessType)
        {
            // SecurityIdentifier.ToString gives the SDDL form, such as "S-1-1-0", which is the key
            // used by the string overload and the caches.
            return this.IsAuthorized(securityIdentifier.ToString(), accessType);
        }

        public bool IsAuthorized(string securityIdentifier, SecurityPolicyAccessType accessType)
        {
            if (accessType == SecurityPolicyAccessType.Unknown)
            {
                // Unknown is always refused and is not cached here.
                return false;
            }
            ProcessSecurityCache actions;

            if (!securityCache.TryGetValue(securityIdentifier, out actions))
            {
                actions = new ProcessSecurityCache();
                securityCache[securityIdentifier] = actions;
            }

            SecurityPolicyAuthorization auth;
            // A cached Allowed returns true; a cached NotSet, stored below for any computed false,
            // returns false without evaluating the policy again.
            if (actions.TryGetValue(accessType, out auth))
            {
                if (auth == SecurityPolicyAuthorization.Allowed)
                    return true;
                return false;
            }

            // Passing null skips collecting entry rights; IsAuthorizedInternal returns a concrete
            // bool on every path, so Value below always has a value.
            bool? retVal = IsAuthorizedInternal(securityPolicy, securityIdentifier, accessType, null);

            // A true result is cached as Allowed and a false one as NotSet; the lookup above reads
            // both back as the same answer.
            if (retVal.Value)
            {
                actions[accessType] = retVal.Value ? SecurityPolicyAuthorization.Allowed : SecurityPolicyAuthorization.Denied;
            }
            else
            {
                actions[accessType] = SecurityPolicyAuthorization.NotSet;
            }

            return retVal ?? false;

        }


        public ISecurityPolicyToken GetSecurityPolicyToken(string securityIdentifier, SecurityPolicyAccessType accessType)
        {
            SecurityPolicyToken policy = new SecurityPolicyToken();
            policy.TrusteeSecurityIdentifier = securityIdentifier;
            policy.PolicyAccessType = accessType;

            bool requiredEntryRightsIsInvalid = true;
            bool isAuthorizedIsInvalid = true;

            ProcessSecurityCache actions;
            if (!securityCache.TryGetValue(securityIdentifier, out actions))
            {
                actions = new ProcessSecurityCache();
                securityCache[securityIdentifier] = actions;
            }

            // Unknown fixes IsAuthorized to false, but the entry rights may still be computed
            // below.
            if (accessType == SecurityPolicyAccessType.Unknown)
            {
                policy.IsAuthorized = false;
                isAuthorizedIsInvalid = false;
            }

            SecurityPolicyAuthorization auth;
            if (actions.TryGetValue(accessType, out auth))
            {
                isAuthorizedIsInvalid = false;
                if (auth == SecurityPolicyAuthorization.Allowed)
                    policy.IsAuthorized = true;
                else
                    policy.IsAuthorized = false;
            }

            HashSet<string> entryRights;
            // Entry rights are cached apart from the authorization, under a key joining the SID
            // and the access type name with "|".
            string entryRightsKey = securityIdentifier + "|" + accessType.ToString();
            if (!entryRightsCache.TryGetValue(entryRightsKey, out entryRights))
            {
                // The empty set is cached before it is filled; IsAuthorizedInternal below fills
                // this same instance, so the cache ends up holding the computed rights.
                entryRights = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                entryRightsCache[entryRightsKey] = entryRights;
            }
            else
            {
                requiredEntryRightsIsInvalid = false;
                policy.RequiredEntryRights = new List<string>(entryRights).ToArray();
            }

            if (requiredEntryRightsIsInvalid || isAuthorizedIsInvalid)
            {
                // Rights already cached are not collected again, so null is passed to skip that
                // work.
                if (!requiredEntryRightsIsInvalid)
                    entryRights = null;

                // Runs only when the authorization or the entry rights were not cached; a hit on
                // both reuses the stored values without touching the policy.
                var retVal = IsAuthorizedInternal(securityPolicy, securityIdentifier, accessType, entryRights);

                if (retVal.Value)
                {
                    // Cached the same way as in IsAuthorized: Allowed for true, NotSet for false.
                    actions[accessType] = retVal.Value ? SecurityPolicyAuthorization.Allowed : SecurityPolicyAuthorization.Denied;
                }
                else
                {
                    actions[accessType] = SecurityPolicyAuthorization.NotSet;
                }

                // For Unknown the false set earlier is kept, and the computed result only fills
                // the cache.
                if (isAuthorizedIsInvalid)
                    policy.IsAuthorized = retVal ?? false;

                if (requiredEntryRightsIsInvalid)
                    policy.RequiredEntryRights = new List<string>(entryRights).ToArray();
            }

            StringBuilder sb = new StringBuilder();
            if (policy.RequiredEntryRights != null)
            {
                foreach (var ch in policy.RequiredEntryRights)
                {
                    sb.Append(ch);
                }
            }
            // Concatenates the rights with no separator, so rights "A" and "B" give "AB" or "BA"
            // depending on set order.
            policy.EntryRightsString = sb.ToString();

            return policy;
        }


        ISecurityPolicyToken ISecurityPolicyEvaluator.CalculateSecurityPolicyToken(string securityPolicyXml, string securityIdentifier, SecurityPolicyAccessType accessType)
        {
            // Parses the XML into a new document on each call and evaluates it without the result
            // caches.
            return this.GetSecurityPolicyToken(securityPolicyXml, securityIdentifier, accessType);
        }

        public SecurityPolicyToken GetSecurityPolicyToken(string securityPolicyXml, string securityIdentifier, SecurityPolicyAccessType accessType)
        {
            var document = new SecurityPolicyDocument();
            document.LoadXml(securityPolicyXml);

            return this.GetSecurityPolicyToken(document, securityIdentifier, accessType);
        }

        public SecurityPolicyToken GetSecurityPolicyToken(SecurityPolicyDocument document, string securityIdentifier, SecurityPolicyAccessType accessType)
        {
            SecurityPolicyToken policy = new SecurityPolicyToken();

            policy.TrusteeSecurityIdentifier = securityIdentifier;
            policy.PolicyAccessType = accessType;

            // A fresh set on each call, compared case-sensitively, unlike the set in the cached
            // path.
            var entryRights = new HashSet<string>();
            var isAuthorized = IsAuthorizedInternal(document, securityIdentifier, accessType, entryRights);

            policy.IsAuthorized = isAuthorized ?? false;

            policy.RequiredEntryRights = new List<string>(entryRights).ToArray();

            StringBuilder sb = new StringBuilder();
            if (policy.RequiredEntryRights != null)
            {
                foreach (var ch in policy.RequiredEntryRights)
                {
                    sb.Append(ch);
                }
            }
            policy.EntryRightsString = sb.ToString();

            return policy;
        }

        private List<string> GetGroups(string trusteeIdentifier, bool isGroup)
        {
            List<string> groupSIDs;
            if (!groupCache.TryGetValue(trusteeIdentifier, out groupSIDs))
            {
                // The provider is called once per identifier; later calls return the same cached
                // list instance.
                groupSIDs = new List<string>(securityProvider.GetAllGroupIdentifiers(trusteeIdentifier, isGroup));
                groupCache[trusteeIdentifier] = groupSIDs;
            }

            return groupSIDs;
        }

        private bool? IsGroupAuthorized(SecurityPolicyDocument document, string groupSecurityIdentifier,
            HashSet<string> processedGroups, Queue<string> groupsToProcess,
            SecurityPolicyAccessType accessType, HashSet<string> requiredEntryAccessRights)
        {
            // Same check as the trustee's own entry: an explicit Allowed gives true, and Denied or
            // Unknown gives false.
            var groupPolicyForWorld = document.FindTrusteePolicy(groupSecurityIdentifier);
            if (groupPolicyForWorld != null)
            {
                if (requiredEntryAccessRights != null && groupPolicyForWorld.RequiredEntryAccessRights != null)
                    requiredEntryAccessRights.UnionWith(groupPolicyForWorld.RequiredEntryAccessRights);

                var groupRightPolicyForWorld = groupPolicyForWorld.FindRightPolicy(accessType);
                if (groupRightPolicyForWorld != null)
                {
                    if (groupRightPolicyForWorld.Authorization == SecurityPolicyAuthorization.Allowed)
                        return true;
                    else if (groupRightPolicyForWorld.Authorization == SecurityPolicyAuthorization.Denied ||
                        groupRightPolicyForWorld.Authorization == SecurityPolicyAuthorization.Unknown)
                    {
                        return false;
                    }
                }
            }

            // Only an undecided group has its own parent groups queued; processedGroups stops a
            // group from being queued twice, which also ends membership cycles.
            List<string> groups2 = GetGroups(groupSecurityIdentifier, true);
            foreach (var group in groups2)
            {
                if (processedGroups.Add(group))
                {
                    groupsToProcess.Enqueue(group);
                }
            }

            // Null means this group decided nothing for the right.
            return null;
        }

        /// <param name="securityIdentifier">This should be a user Id (specifically, this should NOT be a group Id)</param>
        private bool? IsAuthorizedInternal(SecurityPolicyDocument document, string securityIdentifier, SecurityPolicyAccessType accessType, HashSet<string> requiredEntryAccessRights)
        {
            // The trustee's own entry is checked first, and an explicit answer there overrides all
            // group entries.
            SecurityPolicyItem policy = document.FindTrusteePolicy(securityIdentifier);

            if (policy != null)
            {
                // Entry rights are merged from every policy entry visited until a decision is
                // returned, so the set depends on where evaluation stopped.
                if (requiredEntryAccessRights != null && policy.RequiredEntryAccessRights != null)
                    requiredEntryAccessRights.UnionWith(policy.RequiredEntryAccessRights);

                // A right entry with another value, such as NotSet, decides nothing and lets
                // evaluation fall through to the groups.
                SecurityPolicyAccessRight rightPolicy = policy.FindRightPolicy(accessType);
                if (rightPolicy != null)
                {
                    if (rightPolicy.Authorization == SecurityPolicyAuthorization.Allowed)
                        return true;
                    else if (rightPolicy.Authorization == SecurityPolicyAuthorization.Denied ||
                        rightPolicy.Authorization == SecurityPolicyAuthorization.Unknown)
                    {
                        return false;
                    }
                }
            }


            Queue<string> groupsToProcess = new Queue<string>();
            HashSet<string> processedGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // False tells the provider this identifier is looked up as a user, not a group.
            var groups = GetGroups(securityIdentifier, false);
            foreach (var group in groups)
            {
                if (processedGroups.Add(group))
                {
                    groupsToProcess.Enqueue(group);
                }
            }

            //Track if any of the 'Groups' were Allowed.
            bool foundSomeAccessGroup = false;

            while (groupsToProcess.Count > 0)
            {
                string currentGroup = groupsToProcess.Dequeue();

                // Groups are visited breadth-first: direct groups first, then the parents of
                // groups that decided nothing.
                var retVal = IsGroupAuthorized(document, currentGroup, processedGroups, groupsToProcess, accessType, requiredEntryAccessRights);

                // Any group with Denied or Unknown returns false at once, even if an earlier group
                // was Allowed; an Allowed group only sets the flag and the walk continues.
                if (retVal.HasValue && !retVal.Value)
                {
                    return false;
                }
                else if (retVal.HasValue)
                {
                    foundSomeAccessGroup = true;
                }
            }

            // The Everyone SID is checked last and, when it decides, its answer replaces the group
            // result; for example groups Allowed but Everyone Denied gives false.
            SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var retVal2 = IsGroupAuthorized(document, worldSid.ToString(), processedGroups, groupsToProcess, accessType, requiredEntryAccessRights);
            if (retVal2.HasValue) 
            {
                return retVal2.Value;
            }

            // With no deciding entry anywhere this is false; one Allowed group and no deny
            // elsewhere gives true.
            return foundSomeAccessGroup;

        }
    }
}
