using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Static entry points for finding, searching and resolving users across every directory
    /// provider registered with the server's DirectoryServicesSystem.
    /// </summary>
    public static class UserManager
    {

        #region UserProviders

        public static IEnumerable<WorkflowUserProvider> Providers
        {
            // A fresh list is built on each call, so the set follows whatever providers the
            // directory system holds at that moment.
            get
            {
                DirectoryServicesSystem dirSystem = ServerApplication.GetSystem<DirectoryServicesSystem>();
                // When no directory system is registered this yields an empty sequence instead of
                // null, so callers can enumerate it without a check.
                if (dirSystem == null)
                {
                    return new List<WorkflowUserProvider>();
                }

                return dirSystem.GetAllProviders();
            }
        }

        public static WorkflowUserProvider GetProvider(int providerId)
        {
            // Unlike Providers, this has no guard and assumes a DirectoryServicesSystem is
            // registered.
            return ServerApplication.GetSystem<DirectoryServicesSystem>().GetProvider(providerId);
        }

        /// <summary>
        /// Gets the WorkflowUserProvider that has the corresponding QualifiedName
        /// </summary>
        public static WorkflowUserProvider GetProvider(string qualifiedName)
        {
            // An exact, case-sensitive match on the full qualified name always takes priority over
            // any prefix match below.
            foreach (WorkflowUserProvider provider in Providers)
            {
                if (String.Equals(provider.ProviderQualifiedName, qualifiedName))
                {
                    return provider;
                }
            }

            // if we can't find the provider by it's QualifiedName, we can try to look it up by the qualified name prefix.
            string qualifiedNamePrefix;
            string qualifiedNameDomain;
            // If the name cannot be parsed into a prefix and domain, the prefix fallback is
            // skipped and the method returns null.
            if (WorkflowUserProvider.TryParseProviderQualifiedname(qualifiedName, out qualifiedNamePrefix, out qualifiedNameDomain))
            {
                // it is unsafe to get a provider by it's QualifiedName if the prefix is LF, unless the QualifiedName has been found (e.g., LF:publicDomain, and LF:privateDomain)
                if (qualifiedNamePrefix != "LF")
                {
                    // Only the prefix is compared here, case-insensitively, so an "ad" request
                    // matches a provider whose Prefix is "AD".
                    List<WorkflowUserProvider> candiates = new List<WorkflowUserProvider>();
                    foreach (WorkflowUserProvider provider in Providers)
                    {
                        if (String.Compare(provider.Prefix, qualifiedNamePrefix, true /*ignoreCase*/) == 0)
                        {
                            candiates.Add(provider);
                        }
                    }

                    // multiple active directory providers could be setup, so only return a provider when there is exactly one provider with a matching prefix.
                    if (candiates.Count == 1)
                    {
                        // With zero or several matches the result is null, because a prefix alone
                        // cannot pick one provider.
                        return candiates[0];
                    }
                }
            }


            // Returns null rather than throwing when nothing matches.
            return null;
        }
        #endregion

        #region UserManager

        /// <summary>
        /// These overloads pass null for the property hint and the extra properties.
        /// </summary>
        public static List<WorkflowUserProxy> SearchForUsers(string searchString)
        {
            return SearchForUsers(null, searchString, null, Providers);
        }

        public static List<WorkflowUserProxy> SearchForUsers(string searchString, IEnumerable<WorkflowUserProvider> providers)
        {
            return SearchForUsers(null, searchString, null, providers);
        }

        public static List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy propertyHint, string searchString, IEnumerable<WorkflowUserProvider> providers)
        {
            return SearchForUsers(propertyHint, searchString, null, providers);
        }

        public static List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy propertyHint, string searchString, WorkflowUserPropertyProxy[] addlProperties, IEnumerable<WorkflowUserProvider> providers)
        {
            // Results from every provider are concatenated in provider order, and duplicates
            // across providers are kept.
            List<WorkflowUserProxy> results = new List<WorkflowUserProxy>();

            // if we get null for the provider list, then use the old >= 7.3 behavior of looking at all providers.
            if (providers == null)
            {
                // This uses the live provider set from Providers, which is empty when no directory
                // system is registered.
                providers = Providers;
            }

            foreach (WorkflowUserProvider provider in providers)
            {
                // A failing provider is only logged, so one unreachable directory does not stop
                // the others from contributing results.
                try
                {
                    results.AddRange(provider.SearchForUsers(propertyHint, searchString, addlProperties));
                }
                catch (Exception e)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(e);
                }
            }
            return results;
        }

        /// <summary>
        /// Uses the list of providers to resolve a qualified username to a name identifier class.  Works for both username:provider=... and username:domain=... style naming.
        /// </summary>
        public static bool TryResolveUser(string qualifiedName, IEnumerable<WorkflowUserProvider> providerList, out WorkflowUser workflowUser)
        {
            // The resolved provider is not used by this overload.
            WorkflowUserProvider dummy = null;
            return TryResolveUserAndProvider(qualifiedName, providerList, out workflowUser, out dummy);
        }


        /// <summary>
        /// Resolves a user and corresponding provider for a given qualified username.
        /// </summary>
        public static bool TryResolveUserAndProvider(string userQualifiedName, IEnumerable<WorkflowUserProvider> providers, out WorkflowUser currentUser, out WorkflowUserProvider currentProvider)
        {
            // Both out values start as null so every false return leaves them null.
            currentUser = null;
            currentProvider = null;
            // parse the qualified name and  try to find an exact match. For example:  Bob:AD:Provider = 3
            // ("Bob:AD:Provider = 3").
            // If we cannot find any exact matches, we will fall back and try a match on just the qualifier;
            // for the case above, both AD and Provider match.
            string qualifier;
            string domain;
            string key;
            string val;

            // An unparseable name returns false without querying any provider.
            if (WorkflowUserProvider.TryParseQualifiedname(userQualifiedName, out qualifier, out domain, out key, out val))
            {
                foreach (WorkflowUserProvider provider in providers)
                {
                    // This compares Prefix and Name case-sensitively, unlike the prefix lookup in
                    // GetProvider, and the first provider that matches wins.
                    if (provider.Prefix == qualifier && provider.Name == domain)
                    {
                        currentProvider = provider;
                        break;
                    }
                }

                // Special case, if we have currentProvider and the user is an AD or Lds user, we want to try to resolve the user
                // first, in case the user has already been resolved as a container. This happens in the People Library when we
                // resolve the user/group members to display the search results.  If the OU has a new group, we need to make sure
                // the ou containers gets resolved before getting the new child group.
                if (currentProvider != null)
                {
                    // The full original qualified name is tried first against the exact provider,
                    // before any generic fallback.
                    bool result = currentProvider.TryResolveQualifiedName(userQualifiedName, out currentUser);
                    if (result)
                    {
                        return true;
                    }
                }

                // If we cannot find the user in the matching provider, try Searching all the provider's for a match on AD/Lds(name) and comany(member)
                foreach (WorkflowUserProvider provider in providers)
                {
                    // Each provider rebuilds a name from the parsed key and value in its own
                    // format, so a user can be found in a provider other than the one named.
                    string genericQualifiedName = provider.CreateQualifiedName(key, val);
                    if (provider.TryResolveQualifiedName(genericQualifiedName, out currentUser))
                    {
                        currentProvider = provider;
                        return true;
                    }
                }
            }
            // This is reached only after every provider has failed; a provider matched earlier is
            // cleared here.
            currentProvider = null;
            return false;
        }

        /// <summary>
        /// Will try to resolve a WorkflowUserProxy using all of the configured WorkflowDirectoryProviders
        /// </summary>
        public static WorkflowUser TryResolveUserProxy(WorkflowUserProxy proxy)
        {
            WorkflowUser user;
            // This resolves against every configured provider, and a null proxy throws before any
            // lookup.
            if (TryResolveUser(proxy.QualifiedName, UserManager.Providers, out user))
            {
                return user;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Will try to resolve a WorkflowUser using all of the configured WorkflowDirectoryProviders
        /// </summary>
        public static WorkflowUser TryResolveUser(String qualifiedName)
        {
            // Returns null when no provider resolves the name, so callers must test the result.
            WorkflowUser user;
            if (TryResolveUser(qualifiedName, UserManager.Providers, out user))
            {
                return user;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
