/*
 * Looks up directory accounts over LDAP through System.DirectoryServices and turns the search
 * results into workflow users, lightweight user proxies, and group, member and manager links.
 * Lookups start at a root entry that is built lazily from the provider options and then cached.
 * Each lookup builds a filter from one property and its value, joins it with the subclass Filter,
 * and collects SearchResult objects into a list that the caller supplies. Full users are built by
 * CreateUserFromResultsCollection, which resolves the distinguished names of members, groups and
 * managers into proxies through a per-context cache. Subclasses supply the bind type, filter,
 * distinguished-name attribute and search property hooks.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// Subclasses supply the directory-specific hooks. The shared attribute list, the cached root
    /// entry and the search and conversion logic live here.
    /// </summary>
    public abstract class LDAPUserDirectoryBase : WorkflowUserProvider
    {
        #region Variable Declarations

        /// <summary>
        /// Cached connection root returned by GetRootEntry. UpdateConfiguration sets it back to
        /// null, so the next search rebuilds it from the new options.
        /// </summary>
        DirectoryEntry rootEntry;

        /// <summary>
        /// Attribute names requested by searches when the caller passes no explicit list.
        /// LoadProperties fills it, and the Notify overrides keep it in step with property
        /// additions, removals and edits.
        /// </summary>
        private List<string> propertiesToLoad = new List<string>();

        #endregion

        #region Subclassing hooks

        /// <summary>
        /// Bind flags used on the first bind attempt in CreateRootEntry. If that bind fails with a
        /// COM exception, the code retries with AuthenticationTypes.None.
        /// </summary>
        protected abstract AuthenticationTypes AuthenticationType { get; }

        /// <summary>
        /// Attribute that ReadDistinguishedName tries first. Its value becomes the key for this
        /// entry in the context's proxy cache.
        /// </summary>
        protected abstract string EntryDistinguishedNameProperty { get; }

        /// <summary>
        /// Extra filter clause appended inside the "(&amp;...)" of every filter that
        /// SearchForEntryByProperty builds. It should therefore be a complete parenthesised LDAP
        /// clause.
        /// </summary>
        protected abstract string Filter { get; }

        /// <summary>
        /// Values are compared against the first sAMAccountType value of a result.
        /// IsGroupAccountType treats only the four group members as groups.
        /// </summary>
        protected enum AccountType
        {
            None = 0,
            NormalAccount = 805306368,
            WorkstationTrust = 805306369,
            InterDomainTrust = 805306370,
            SecurityGlobalGroup = 268435456,
            DistributionGlobalGroup = 268435457,
            SecurityLocalGroup = 536870912,
            DistributionLocalGroup = 536870913,
            Account = 805306368,
            GlobalGroup = 268435456,
            LocalGroup = 536870912
        }
 
        #region Properties

        public string Protocol { get; set; }

        /// <summary>
        /// Attribute holding the account SID. It is used to store the SID in OtherProperties and as
        /// the search attribute when an id lookup is given an account SID string.
        /// </summary>
        protected virtual string SIDPropertyName
        {
            get { return "objectSID"; }
        }

        /// <summary>
        /// Virtual access to the shared attribute list. SearchForEntryByProperty falls back to this
        /// list when no property array is passed.
        /// </summary>
        protected virtual List<string> PropertiesToLoad
        {
            get
            {
                return propertiesToLoad;
            }
        }


        #endregion Properties

        #endregion Subclassing hooks

        #region Initialization



        /// <summary>
        /// Subclass-specific attribute that is added to the attribute set for proxy lookups.
        /// </summary>
        protected abstract string AdditionalSearchProperty { get; }

        /// <summary>
        /// Returns a new array on every read: id, account name, display name, the subclass extra
        /// attribute and email, in that order.
        /// </summary>
        protected virtual string[] SearchForEntryProxyProperitesToLoad
        {
            get { return new string[] 
            { 
                Properties.IdProperty.SearchValue, 
                Properties.AccountNameProperty.SearchValue,
                Properties.DisplayNameProperty.SearchValue,
                AdditionalSearchProperty,
                Properties.EmailProperty.SearchValue
            }; }
        }

        /// <summary>
        /// Adds every non-empty search attribute from the property set. It then makes sure
        /// "manager" and "managedBy" are present so the manager fallback in
        /// CreateUserFromResultsCollection can find them on results. The list is not cleared first,
        /// so calling this twice adds the property attributes again.
        /// </summary>
        public virtual void LoadProperties()
        {
            foreach (var searchProperty in Properties.GetAllProperties())
            {
                if (!string.IsNullOrEmpty(searchProperty.SearchValue))
                {
                    PropertiesToLoad.Add(searchProperty.SearchValue);
                }
            }

            // The Contains checks here only stop these two fixed names from being added twice.
            if (!PropertiesToLoad.Contains("manager"))
            {
                PropertiesToLoad.Add("manager");
            }

            if (!PropertiesToLoad.Contains("managedBy"))
            {
                PropertiesToLoad.Add("managedBy");
            }
        }

        /// <summary>
        /// Adds the new property's attribute only if it is not already listed, so repeated
        /// notifications leave one entry. The base class is then told as well.
        /// </summary>
        public override void NotifyOfNewProperty(WorkflowUserProperty newProperty)
        {
            if (!propertiesToLoad.Contains(newProperty.SearchValue))
            {
                propertiesToLoad.Add(newProperty.SearchValue);
            }

            base.NotifyOfNewProperty(newProperty);
        }

        /// <summary>
        /// Removes the attribute only if it is listed. List.Remove drops just the first occurrence.
        /// </summary>
        public override void NotifyOfRemovedProperty(WorkflowUserProperty newProperty)
        {
            if (propertiesToLoad.Contains(newProperty.SearchValue))
            {
                propertiesToLoad.Remove(newProperty.SearchValue);
            }

            base.NotifyOfRemovedProperty(newProperty);
        }

        /// <summary>
        /// Only additional properties are swapped here: the old attribute name is removed and the
        /// edited one is appended. Edits to built-in properties leave the load list as it is.
        /// </summary>
        public override void NotifyOfEditedProperty(WorkflowUserProperty backup, TrusteePropertyData data)
        {
            if (backup.IsAdditionalProperty)
            {
                propertiesToLoad.Remove(backup.SearchValue);
                propertiesToLoad.Add(data.SearchValue);
            }

            base.NotifyOfEditedProperty(backup, data);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns the attribute names that SearchForUsers asks for. This set must include the
        /// account name attribute, because SearchForUsers indexes it directly.
        /// </summary>
        protected abstract string[] GetSearchProperties(WorkflowUserPropertyProxy[] additionalProperties);

        /// <summary>
        /// Second attempt for account-name lookups whose value contains a backslash. It appends any
        /// matches to the same results list.
        /// </summary>
        protected abstract void SearchForEntryByPropertyFallback(string searchString, List<SearchResult> results);


        /// <summary>
        /// Converts the value to its string form and gives up with false when that string is empty.
        /// Because findFirst is true, the main search adds at most one result, and the user is
        /// built from the first entry in the list.
        /// </summary>
        public override bool FindUserWithProperty(
            WorkflowUserProperty property,
            object propertyValue,
            out WorkflowUser workflowUser)
        {
            workflowUser = null;
            string searchString = ConvertPropertyValueToString(property, propertyValue);
            if (string.IsNullOrEmpty(searchString))
            {
                return false;
            }

            List<SearchResult> results = new List<SearchResult>();
            // Passing null for the property list makes the search load the full PropertiesToLoad
            // set, which CreateUserFromResultsCollection needs.
            SearchForEntryByProperty(
                GetRootEntry(),
                property.SearchValue, 
                searchString,
                true,
                true,
                null,
                results);

            // if we were searching by account name and didn't find anything, and our search string has a domain prefix on it, 
            // try searching without the domain prefix
            if (results.Count == 0 && property == Properties.AccountNameProperty && searchString.Contains("\\"))
            {
                SearchForEntryByPropertyFallback(searchString, results);
            }

            if (results.Count > 0)
            {
                workflowUser = this.CreateUserFromResultsCollection(results[0]);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns up to limit users of the requested kinds. A limit of zero or less gives an empty
        /// list. The main search uses findFirst true, so it adds at most one result; only the
        /// fallback can add more.
        /// </summary>
        public override IList<WorkflowUser> FindUsersWithProperty(
            WorkflowUserProperty property, 
            object propertyValue,
            int limit,
            bool findUsers,
            bool findGroups)
        {
            var workflowUsers = new List<WorkflowUser>();

            WorkflowUser newUser = null;

            string searchString = ConvertPropertyValueToString(property, propertyValue);
            if (string.IsNullOrEmpty(searchString))
            {
                return workflowUsers;
            }

            List<SearchResult> results = new List<SearchResult>();
            SearchForEntryByProperty(
                GetRootEntry(),
                property.SearchValue,
                searchString,
                true,
                true,
                null,
                results);

            // if we were searching by account name and didn't find anything, and our search string has a domain prefix on it, 
            // try searching without the domain prefix
            if (results.Count == 0 && property == Properties.AccountNameProperty && searchString.Contains("\\"))
            {
                SearchForEntryByPropertyFallback(searchString, results);
            }

            for (int i = 0; i < results.Count; i++)
            {
                if (i >= limit)
                {
                    break;
                }

                var result = results[i];
                var isGroup = DetermineIfUserIsGroup(result.Properties);
                // The entry is kept when both flags are set, when neither is set, or when its kind
                // matches the flag that is set. For example, findUsers true and findGroups false
                // keeps only entries that are not groups.
                if ((findGroups && findUsers) ||
                    (!findGroups && !findUsers) ||
                        (findGroups && isGroup) ||
                            (findUsers && !isGroup))
                {
                    newUser = this.CreateUserFromResultsCollection(results[i]);
                    workflowUsers.Add(newUser);
                }
            }

            return workflowUsers;
        }


        /// <summary>
        /// Only keys that map to a known, writable property with an application provider are
        /// forwarded to ApplyProviderChange. Every other key is skipped without notice.
        /// </summary>
        public override void ApplyChanges(string qualifiedName, Dictionary<string, string> values)
        {
            foreach (string key in values.Keys)
            {
                WorkflowUserProperty prop = FindProperty(key);
                if (prop != null && !prop.IsReadOnly && !string.IsNullOrEmpty(prop.AppProvider))
                {
                    ApplyProviderChange(qualifiedName, prop, values[key]);
                }
            }
        }

        #endregion Overrides


        /// <summary>
        /// Builds display proxies for interactive search. It searches one property when
        /// proxyProperty is given, and every property otherwise, using findFirst false so that all
        /// matches are gathered. A proxyProperty that matches no known property gives an empty
        /// list.
        /// </summary>
        public override List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy proxyProperty, string searchString, SearchForUserOptions options)
        {

            WorkflowUserPropertyProxy[] additionalProperties = options.AdditionalProperties;

            List<SearchResult> results = new List<SearchResult>();
            List<WorkflowUserProxy> retVal = new List<WorkflowUserProxy>();

            if (string.IsNullOrEmpty(searchString))
            {
                return retVal;
            }

            var searchProperties = GetSearchProperties(additionalProperties);

            if (proxyProperty != null)
            {
                var property = this.FindProperty(proxyProperty);
                if (property != null)
                {
                    SearchForEntryByProperty(
                        GetRootEntry(),
                        property.SearchValue,
                        searchString,
                        true,
                        false,
                        searchProperties,
                        results);
                }
            }
            else
            {
                // The timeout is read from the server options, and a value of zero or less means
                // no limit. The check runs only after each property search finishes, and it stops
                // early only once at least one result exists. For example, with 10 seconds the
                // loop keeps searching past 10 seconds until some search returns something.
                DateTime start = DateTime.UtcNow;
                TimeSpan? timeout = null;
                int timeoutInt = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.TrusteeDirectorySearchTimeout);
                if (timeoutInt > 0)
                {
                    timeout = TimeSpan.FromSeconds(timeoutInt);
                }

                foreach (var property in Properties.GetAllProperties())
                {
                    SearchForEntryByProperty(
                        GetRootEntry(),
                        property.SearchValue,
                        searchString,
                        true,
                        false,
                        searchProperties,
                        results);

                    if (timeout != null && results.Count > 0 && (DateTime.UtcNow - start) > timeout)
                    {
                        break;
                    }
                }
            }

            // Results from different properties often repeat the same account, so the first result
            // for each account name is kept and later ones are skipped. This check happens before
            // the user and group options are applied.
            var foundusernames = new List<string>();

            foreach (var result in results)
            {
                var properties = result.Properties;
                // This indexing assumes every result carries the account name attribute. The
                // attribute is requested through GetSearchProperties.
                var accountName = (string)properties[Properties.AccountNameProperty.SearchValue][0];
                if (!foundusernames.Contains(accountName))
                {
                    foundusernames.Add(accountName);
                    var id = ReadGuidProperty(result, properties);

                    string displayName = string.Empty;
                    if (properties.Contains(Properties.DisplayNameProperty.SearchValue) && properties[Properties.DisplayNameProperty.SearchValue].Count > 0)
                    {
                        displayName = (string)properties[Properties.DisplayNameProperty.SearchValue][0];
                    }

                    var qualifiedName = CreateQualifiedName(id.ToString(), accountName);

                    // Falls back to the account name so that a proxy never gets an empty display
                    // name.
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = accountName;
                    }

                    var isGroup = DetermineIfUserIsGroup(properties);


                    if ((isGroup && !options.IncludeGroups) || (!isGroup && !options.IncludeUsers))
                    {
                        continue;
                    }

                    var user = WorkflowUserProxy.Create(
                        qualifiedName,
                        displayName,
                        isGroup);

                    // Only requested additional properties that resolve to a known property and
                    // have at least one value on the result are copied, using their first value
                    // converted to a string.
                    if (additionalProperties != null)
                    {
                        foreach (var additionalProperty in additionalProperties)
                        {
                            var wfprop = this.FindProperty(additionalProperty);
                            if (wfprop != null && properties.Contains(wfprop.SearchValue) && properties[wfprop.SearchValue].Count > 0)
                            {
                                var val = properties[wfprop.SearchValue][0];
                                user.SetProperty(additionalProperty.PropertyName, Convert.ToString(val));
                            }
                        }
                    }

                    retVal.Add(user);
                }
            }

            return retVal;
        }

        #region Utility Methods

        /// <summary>
        /// True only for the four group members of AccountType: the security and distribution
        /// kinds, global and local. Every other value, including None and the account kinds, counts
        /// as not a group.
        /// </summary>
        protected static bool IsGroupAccountType(AccountType accountType)
        {
            return accountType == AccountType.SecurityGlobalGroup |
                    accountType == AccountType.SecurityLocalGroup |
                    accountType == AccountType.DistributionGlobalGroup |
                    accountType == AccountType.DistributionLocalGroup ||
                    accountType == AccountType.SecurityGlobalGroup ||
                    accountType == AccountType.SecurityLocalGroup;
        }

        /// <summary>
        /// Uses the provider's current ResolutionContext, so its cache and resolve flags are shared
        /// with other lookups that use the same context.
        /// </summary>
        protected virtual WorkflowUser CreateUserFromResultsCollection(SearchResult result)
        {
            var context = ResolutionContext;
            return CreateUserFromResultsCollection(result, context);
        }

        /// <summary>
        /// Builds a full WorkflowUser in stages: id, mapped properties, qualified name, a cache
        /// entry for its own DN, then group members, groups, managers and SID. Each of these steps
        /// is optional, and one that fails is logged and skipped instead of failing the whole user.
        /// </summary>
        protected virtual WorkflowUser CreateUserFromResultsCollection(SearchResult result, ResolutionContext context)
        {
            WorkflowUser workflowUser = null;
            var directoryEntryPropertyCollection = result.Properties;
            workflowUser = new WorkflowUser();
            string distinguishedName = string.Empty;

            // A new user has no Id yet, so the id is first read from the result or its bound
            // entry. This gives provider-backed properties an id to work with later in the loop.
            if (workflowUser.Id == null)
            {
                workflowUser.Id = ReadGuidProperty(result, result.Properties).ToString();
            }

            foreach (var Property in Properties.GetAllProperties())
            {
                if (!string.IsNullOrEmpty(Property.SearchValue))
                {
                    // The manager attribute is read as the whole value collection. It is never
                    // assigned in this loop, because manager resolution happens further down.
                    var multipleValues = (Property == Properties.ManagerProperty);
                    object value = null;
                    if (string.IsNullOrEmpty(Property.AppProvider))
                    {
                        value = GetValueFromPropertyCollection(Property.SearchValue, directoryEntryPropertyCollection, multipleValues, Property.IsAdditionalProperty);
                    }
                    else
                    {
                        // Provider-backed properties receive the user as built so far, so what
                        // they can see depends on the order in which the properties come.
                        value = this.RequestUserProviderProperty(Property, workflowUser);
                    }

                    if (value != null)
                    {
                        if (Property.IsAdditionalProperty)
                        {
                            if (workflowUser.AddlProperties == null)
                            {
                                workflowUser.AddlProperties = new Dictionary<WorkflowUserProperty, string>();
                            }

                            // Additional properties are stored as strings keyed by the property
                            // object. A later property with the same key overwrites an earlier
                            // one.
                            workflowUser.AddlProperties[Property] = ConvertPropertyValueToString(Property, value);

                        }
                        else if (Property != Properties.ManagerProperty)
                        {
                            AssignSpecialValueToUser(workflowUser, Property, value);
                        }
                    }
                }
            }

            // The qualified name is built only after every property has been assigned.
            workflowUser.QualifiedName = CreateQualifiedName(workflowUser);

            distinguishedName = ReadDistinguishedName(result);
            workflowUser.IsGroup = DetermineIfUserIsGroup(directoryEntryPropertyCollection);
            // This entry is cached under its own DN before members, groups and managers are
            // resolved, so a DN that points back to this entry is answered from the cache without
            // another directory lookup.
            context.ProxyCache[distinguishedName] = WorkflowUserProxy.Create(workflowUser.QualifiedName, workflowUser.ToString(), workflowUser.IsGroup);

            var memberMultiProperty = "member";
            // Group members are resolved only when the context asks for it. Each DN is handled
            // separately, so one failing DN is logged with its trustee, DN and attribute type, and
            // the loop moves on to the next.
            if (context.ResolveGroupMembers &&
                directoryEntryPropertyCollection.Contains(memberMultiProperty) && directoryEntryPropertyCollection[memberMultiProperty].Count > 0)
            {
                foreach (string memberDN in directoryEntryPropertyCollection[memberMultiProperty])
                {
                    try
                    {
                        WorkflowUserProxy userProxy = SearchForUserProxy(context, memberDN);
                        if (userProxy != null)
                        {
                            if (workflowUser.GroupMembers == null)
                            {
                                workflowUser.GroupMembers = new List<WorkflowUserProxy>();
                            }
                            workflowUser.GroupMembers.Add(userProxy);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["trustee"] = workflowUser.AccountName;
                        ex.Data["failed dn"] = memberDN;
                        ex.Data["type"] = memberMultiProperty;
                        WfLog.Trace(ex);
                    }
                }
            }

            var memberOfMultiProperty = "memberOf";
            // Group memberships work the same way as members: each "memberOf" DN becomes a proxy
            // through the shared cache, and a DN that fails is logged and skipped.
            if (context.ResolveGroups && directoryEntryPropertyCollection.Contains(memberOfMultiProperty) && directoryEntryPropertyCollection[memberOfMultiProperty].Count > 0)
            {
                foreach (string memberDN in directoryEntryPropertyCollection[memberOfMultiProperty])
                {
                    try
                    {
                        WorkflowUserProxy userProxy = SearchForUserProxy(context, memberDN);
                        if (userProxy != null)
                        {
                            if (workflowUser.Groups == null)
                            {
                                workflowUser.Groups = new List<WorkflowUserProxy>();
                            }
                            workflowUser.Groups.Add(userProxy);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["trustee"] = workflowUser.AccountName;
                        ex.Data["failed dn"] = memberDN;
                        ex.Data["type"] = memberOfMultiProperty;
                        WfLog.Trace(ex);
                    }
                }
            }

            // load managers for users
            if (context.ResolveManagers)
            {
                var managerProperty = string.Empty;
                if (Properties.ManagerProperty != null)
                {
                    managerProperty = Properties.ManagerProperty.SearchValue;
                }

                // When the manager property has an application provider, the managers come from a
                // new instance of that provider type, requested as a proxy list. A result of any
                // other type, or null, leaves Managers unchanged.
                if (!string.IsNullOrEmpty(Properties.ManagerProperty.AppProvider))
                {
                    try
                    {
                        var prop = Activator.CreateInstance(Properties.ManagerProperty.AppProviderType) as WorkflowUserPropertyProvider;
                        var managers = prop.RequestProperty(
                            this, 
                            workflowUser, 
                            managerProperty, 
                            typeof(List<WorkflowUserProxy>)) as List<WorkflowUserProxy>;
                        if (managers != null)
                        {
                            workflowUser.Managers = managers;
                        }
                    }
                    catch (Exception x)
                    {
                        WfLog.HandleException(x);
                    }

                }
                else
                {
                    // Without a provider, the attribute is chosen in order: the configured manager
                    // attribute, then "managedBy", then "manager". Only the first one present on
                    // the result is used.
                    string managerPropertyValue = null;
                    if (directoryEntryPropertyCollection.Contains(managerProperty))
                    {
                        managerPropertyValue = managerProperty;
                    }
                    else if (directoryEntryPropertyCollection.Contains("managedBy"))
                    {
                        managerPropertyValue = "managedBy";
                    }
                    else if (directoryEntryPropertyCollection.Contains("manager"))
                    {
                        managerPropertyValue = "manager";
                    }

                    if (!string.IsNullOrEmpty(managerPropertyValue))
                    {
                        // One try block wraps the whole manager loop, so an exception on one DN
                        // skips every manager after it.
                        try
                        {
                            foreach (string dn in directoryEntryPropertyCollection[managerPropertyValue])
                            {
                                var proxy = SearchForUserProxy(context, dn);
                                if (proxy != null)
                                {
                                    if (workflowUser.Managers == null)
                                    {
                                        workflowUser.Managers = new List<WorkflowUserProxy>();
                                    }

                                    workflowUser.Managers.Add(proxy);
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            WfLog.Trace(x);
                        }
                    }
                }
            }


            // Load the sid
            if (directoryEntryPropertyCollection.Contains(SIDPropertyName))
            {
                var sidProp = directoryEntryPropertyCollection[SIDPropertyName];
                if (sidProp != null && sidProp.Count > 0)
                {
                    try
                    {
                        // The SID may arrive as binary or as a string. Both forms are stored as
                        // SDDL text, for example "S-1-5-21-...", in OtherProperties.
                        object input = sidProp[0];
                        SecurityIdentifier accountSid = null;
                        if (input is Byte[])
                        {
                            accountSid = new SecurityIdentifier((byte[])input, 0);
                        }
                        else if (input is string)
                        {
                            accountSid = new SecurityIdentifier((string)input);
                        }
                        workflowUser.OtherProperties[SIDPropertyName] = accountSid.Value;
                    }
                    catch (Exception x)
                    {
                        WfLog.Trace(x);
                    }
                }
            }


            return workflowUser;
        }


        /// <summary>
        /// Resolves a DN to a proxy using two caches from the context. ProxyCache returns known
        /// hits. FailedUsers records DNs whose lookup returned null, so they are not queried again.
        /// Exceptions from the lookup are not recorded and reach the caller.
        /// </summary>
        private WorkflowUserProxy SearchForUserProxy(ResolutionContext context, string dn)
        {
            WorkflowUserProxy returnValue = null;

            if (context.ProxyCache.ContainsKey(dn))
            {
                returnValue = context.ProxyCache[dn];
            }
            else if (!context.FailedUsers.Contains(dn))
            {
                returnValue = SearchForEntryProxy(GetRootEntry(), "cn", dn, true);
                if (returnValue != null)
                {
                    context.ProxyCache[dn] = returnValue;
                }
                else
                {
                    context.FailedUsers.Add(dn);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the id attribute's first value as the 16 GUID bytes. When the attribute is absent,
        /// it binds to the entry and uses its Guid instead, which costs an extra directory round
        /// trip.
        /// </summary>
        protected virtual Guid ReadGuidProperty(SearchResult result, ResultPropertyCollection coll)
        {
            ResultPropertyValueCollection guid = coll[Properties.IdProperty.SearchValue];
            if (guid != null && guid.Count > 0)
            {
                return new Guid((byte[])guid[0]);
            }

            using (var entry = result.GetDirectoryEntry())
            {
                return entry.Guid;
            }
        }

        /// <summary>
        /// Tries the subclass DN attribute, then binds the entry and checks the subclass attribute
        /// and "distinguishedName" on the result again. As a last resort it returns the entry's
        /// ADsPath.
        /// </summary>
        private string ReadDistinguishedName(SearchResult result)
        {
            // first try the property as defined for this provider
            ResultPropertyValueCollection dn = result.Properties[this.EntryDistinguishedNameProperty];
            if (dn != null && dn.Count > 0)
            {
                return Convert.ToString(dn[0]);
            }

            using (var entry = result.GetDirectoryEntry())
            {
                // get properties from directory entry to make sure distinguished name properties are up to date
                var props = entry.Properties;

                dn = result.Properties[this.EntryDistinguishedNameProperty];
                if (dn != null && dn.Count > 0)
                {
                    return Convert.ToString(dn[0]);
                }

                // otherwise try the default distinguished named property
                dn = result.Properties["distinguishedName"];
                if (dn != null && dn.Count > 0)
                {
                    return Convert.ToString(dn[0]);
                }

                // otherwise, just fall back on the directory path which 
                // is also a distinguished name
                return entry.Path;
            }
        }

        /// <summary>
        /// Only the two System.DirectoryServices collection types are inspected. Any other
        /// dictionary, or a collection without sAMAccountType, is treated as not a group.
        /// </summary>
        protected virtual bool DetermineIfUserIsGroup(IDictionary collection)
        {
            if (collection is ResultPropertyCollection)
            {
                var accountType = ((ResultPropertyCollection)collection)["sAMAccountType"];
                if (accountType.Count > 0)
                {
                    return IsGroupAccountType((AccountType)accountType[0]);
                }
            }
            else if (collection is System.DirectoryServices.PropertyCollection)
            {
                var accountType = ((System.DirectoryServices.PropertyCollection)collection)["sAMAccountType"];
                if (accountType.Count > 0)
                {
                    return IsGroupAccountType((AccountType)accountType[0]);
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the value into the matching typed field of the user. The id must be a 16-byte
        /// array. The text fields use "as string", so a value that is not a string leaves them
        /// null. Properties that match none of these branches are ignored.
        /// </summary>
        protected virtual void AssignSpecialValueToUser(WorkflowUser workflowUser, WorkflowUserProperty property, object value)
        {
            if (property == Properties.IdProperty)
            {
                workflowUser.Id = (new Guid((byte[])value)).ToString();
            }
            else if (property == Properties.DisplayNameProperty)
            {
                workflowUser.DisplayName = (value as string);
            }
            else if (property == Properties.AccountNameProperty)
            {
                workflowUser.AccountName = (value as string);
            }
            else if (property == Properties.EmailProperty)
            {
                workflowUser.Email = (value as string);
            }
            else if (property == Properties.FolderProperty)
            {
                workflowUser.WorkingFolder = (value as string);
            }
        }

        /// <summary>
        /// Returns null when the attribute is missing or empty. When multiValued is true it returns
        /// the whole value collection. Otherwise it returns either the first raw value or, when
        /// convertValueToString is true, every value joined with ";".
        /// </summary>
        protected virtual object GetValueFromPropertyCollection(
            string property, 
            ResultPropertyCollection collection, 
            bool multiValued,
            bool convertValueToString = false)
        {
            if (collection.Contains(property) && collection[property].Count > 0)
            {
                if (multiValued)
                {
                    return collection[property];
                }
                else
                {
                    if (convertValueToString)
                    {
                        // Each value is converted by ConvertValue, which Base64-encodes byte
                        // arrays. For example, the values "x" and {1,2,3} become "x;AQID".
                        List<string> convertedValues = new List<string>();
                        foreach (var value in collection[property])
                        {
                            string convertedValue = this.ConvertValue(value);
                            convertedValues.Add(convertedValue);
                        }
                        return string.Join(";", convertedValues);
                    }
                    else
                    {
                        return collection[property][0];
                    }
                }
            }

            return null;
        }

        private string ConvertValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            else
            {
                return Convert.ToString(value);
            }
        }

        /// <summary>
        /// Creates the root entry on first use and caches it in the field. Protocol is defaulted
        /// before CreateRootEntry runs because it is the first part of the path.
        /// </summary>
        protected virtual DirectoryEntry GetRootEntry()
        {
            var result = rootEntry;
            if (result == null)
            {
                if (string.IsNullOrEmpty(this.Protocol))
                {
                    this.Protocol = "LDAP://";
                }
                result = CreateRootEntry();
                rootEntry = result;
            }
            return result;
        }

        /// <summary>
        /// Binds directly to the entry named by propertyValue, which is treated as a DN, and
        /// prefixes the configured server when there is one. It then runs a base-scope search that
        /// returns only that entry. It returns null unless both an account name and a non-empty
        /// GUID are found.
        /// </summary>
        protected virtual WorkflowUserProxy SearchForEntryProxy(DirectoryEntry rootEntry, string propertyName, string propertyValue, bool equalOperation)
        {
            string ldapPath = null;
            try
            {
                var propertiesToLoad = SearchForEntryProxyProperitesToLoad;
                if (!string.IsNullOrEmpty(this.OptionsData.Server))
                {
                    ldapPath = string.Format("LDAP://{0}/{1}", this.OptionsData.Server, propertyValue);
                }
                else
                {
                    ldapPath = string.Format("LDAP://{0}", propertyValue);
                }


                using (var searcher = new DirectorySearcher(new DirectoryEntry(ldapPath)))
                {
                    searcher.SearchScope = SearchScope.Base;
                    SearchResult result = searcher.FindOne();
                    if (result != null)
                    {
                        var dnIdProperty = Guid.Empty;
                        string accountName = string.Empty;
                        string displayName = string.Empty;
                        dnIdProperty = ReadGuidProperty(result, result.Properties);

                        if (result.Properties.Contains(Properties.AccountNameProperty.SearchValue) &&
                                result.Properties[Properties.AccountNameProperty.SearchValue].Count > 0)
                        {
                            accountName = result.Properties[Properties.AccountNameProperty.SearchValue][0] as string;
                        }

                        if (result.Properties.Contains(Properties.DisplayNameProperty.SearchValue) &&
                                result.Properties[Properties.DisplayNameProperty.SearchValue].Count > 0)
                        {
                            displayName = result.Properties[Properties.DisplayNameProperty.SearchValue][0] as string;
                        }

                        // As in SearchForUsers, the account name stands in for a missing display
                        // name.
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = accountName;
                        }

                        var isGroup = DetermineIfUserIsGroup(result.Properties);

                        if (!string.IsNullOrEmpty(accountName) && dnIdProperty != Guid.Empty)
                        {
                            var user = WorkflowUserProxy.Create(
                                this.CreateQualifiedName(dnIdProperty.ToString(), accountName),
                                displayName,
                                isGroup);

                            if (result.Properties.Contains(Properties.EmailProperty.SearchValue) &&
                                    result.Properties[Properties.EmailProperty.SearchValue].Count > 0)
                            {
                                user.SetProperty(Properties.EmailProperty.Name, result.Properties[Properties.EmailProperty.SearchValue][0] as string);
                            }

                            return user;
                        }
                    }

                    return null;
                }
            }
            catch (Exception x)
            {
                // The exception is tagged with the directory, property and path, then rethrown.
                // SearchForUserProxy therefore does not record the DN as failed, and the calling
                // code catches it.
                x.Data["DirectoryName"] = this.Name;
                x.Data["PropertyName"] = propertyName;
                x.Data["LDAPPath"] = ldapPath;
                throw;
            }
        }

        /// <summary>
        /// Hook that lets a subclass veto a search. When it returns false, nothing is added to the
        /// results.
        /// </summary>
        protected virtual bool IsPropertySearchValid(string propertyName, string propertyValue)
        {
            return true;
        }

        /// <summary>
        /// Builds one LDAP filter from a property, a value and the subclass Filter. It appends the
        /// matches to results: only the first match when findFirst is true, or all of them when it
        /// is false.
        /// </summary>
        protected virtual void SearchForEntryByProperty(
            DirectoryEntry rootEntry,
            string propertyName,
            string propertyValue,
            bool equalOperation,
            bool findFirst,
            string[] properties,
            List<SearchResult> results)
        {
            if (properties == null)
            {
                properties = PropertiesToLoad.ToArray();
            }

            if (!IsPropertySearchValid(propertyName, propertyValue))
            {
                return;
            }

            using (var Searcher = new DirectorySearcher(
                rootEntry,
                    string.Empty,
                    properties))
            {
                // Any non-zero PageSize makes DirectorySearcher page through the results, so
                // FindAll can return more entries than the server's per-request size limit.
                Searcher.PageSize = int.MaxValue;

                string leftbrace = "(";
                string rightbrace = ")";
                string equalorNot = "=";
                string assertionValue = null;
                // A non-equal search wraps the clause in a negation. For example, "mail" and "a"
                // become "(!(mail=a))" instead of "(mail=a)".
                if (!equalOperation)
                {
                    leftbrace = "(!(";
                    rightbrace = "))";
                }

                // if it is an id, search on the guid bytes, or on the account sid when it is not in a guid format
                if (propertyName == Properties.IdProperty.SearchValue)
                {
                    Guid guid;
                    // A parsed GUID is matched on its binary form. Each byte from ToByteArray,
                    // which uses the little-endian field layout, is written as a backslash
                    // followed by two hex digits, giving 48 characters for the 16 bytes.
                    if (Guid.TryParse(propertyValue, out guid))
                    {
                        StringBuilder str = new StringBuilder();
                        var dataBytes = guid.ToByteArray();
                        foreach (var singleByte in dataBytes)
                        {
                            str.AppendFormat("\\{0}", singleByte.ToString("X2"));
                        }

                        assertionValue = str.ToString();
                    }
                    else if (propertyValue.StartsWith("S-"))
                    {
                        try
                        {
                            var sidValue = new SecurityIdentifier(propertyValue);
                            if (sidValue != null && sidValue.IsAccountSid())
                            {
                                propertyName = SIDPropertyName;
                            }
                        }
                        catch { }
                    }
                }

                if (assertionValue == null)
                {
                    assertionValue = EscapeFilterValue(propertyValue);
                }

                // With propertyName "mail", value "a*b" and the subclass Filter F, the result is
                // "(&(mail=a\2ab)F)".
                Searcher.Filter = "(&" + leftbrace + propertyName + equalorNot + assertionValue + rightbrace + this.Filter + ")";
                if (findFirst)
                {
                    var result = Searcher.FindOne();
                    if (result != null)
                    {
                        results.Add(result);
                    }
                }
                else
                {
                    using (var foundResults = Searcher.FindAll())
                    {
                        foreach (SearchResult foundResult in foundResults)
                        {
                            if (foundResult != null)
                            {
                                results.Add(foundResult);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Escapes the characters that are special in an LDAP filter value as a backslash and two
        /// hex digits. For example, "a(b)" becomes "a\28b\29". Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the bind path from Protocol, the upper-cased server and the base DN. An encrypted
        /// password is decrypted first. With no user configured, it binds using the process's own
        /// credentials.
        /// </summary>
        protected virtual DirectoryEntry CreateRootEntry()
        {
            DirectoryEntry rootEntry = new DirectoryEntry();
            string pwd = null;
            if (OptionsData.Encrypted && !string.IsNullOrEmpty(OptionsData.Password))
            {
                var ss = new SecureString(OptionsData.Password, true);
                pwd = ss.Decrypt();
            }
            else if (!string.IsNullOrEmpty(OptionsData.Password))
            {
                pwd = OptionsData.Password;
            }

            StringBuilder path = new StringBuilder();
            path.Append(this.Protocol);
            bool hasServer = false;
            if (!string.IsNullOrEmpty(OptionsData.Server))
            {
                path.Append(OptionsData.Server.ToUpper());
                hasServer = true;
            }

            if (!string.IsNullOrEmpty(OptionsData.DistinguishedName))
            {
                if (hasServer)
                {
                    path.Append(string.Format("/{0}", OptionsData.DistinguishedName));
                }
                else
                {
                    path.Append(OptionsData.DistinguishedName);
                }
            }

            if (string.IsNullOrEmpty(OptionsData.User))
            {
                rootEntry = new DirectoryEntry(path.ToString());
            }
            else
            {
                rootEntry = new DirectoryEntry(path.ToString(), OptionsData.User, pwd, AuthenticationType);
                try
                {
                    // Reading NativeObject forces the bind to happen now, so a failure with the
                    // configured AuthenticationType shows up here instead of on the first search.
                    var x = rootEntry.NativeObject;
                }
                catch (DirectoryServicesCOMException)
                {
                    // try again with a simple bind (no authentication flags)
                    rootEntry = new DirectoryEntry(path.ToString(), OptionsData.User, pwd, AuthenticationTypes.None);
                }
            }

            return rootEntry;
        }
        #endregion Utility Methods

        /// <summary>
        /// Dropping the cached root entry after the base class applies the new options makes the
        /// next search rebind with the new server, path and credentials.
        /// </summary>
        public override void UpdateConfiguration(UserProviderOptionsData userProviderOptionsData)
        {
            base.UpdateConfiguration(userProviderOptionsData);
            rootEntry = null;
        }

        /// <summary>
        /// Maps the provider parameter onto the configured server. Setting it does not clear the
        /// cached root entry; UpdateConfiguration is what forces a rebuild.
        /// </summary>
        public override string ProviderParam
        {
            get
            {
                return OptionsData.Server;
            }

            set
            {
                OptionsData.Server = value;
            }
        }
    }
}
